/*
 * Rebuilds the achievement grid each time it is enabled from all AchievementGameData objects in
 * ResourceManager, so newly unlocked achievements appear on the next open.
 */
using Game.GameData;
using System.Collections.Generic;

using UnityEngine;

namespace Game.UI
{
    public class UIAchievementItemGrid : UIPopulator
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            List<AchievementGameData> achievements = new List<AchievementGameData>();
            ResourceManager.GetGameDataObjects(achievements);
            SetAchievements(achievements);
        }

        public void SetAchievements(List<AchievementGameData> achievements)
        {
            Populate();

            for(int i=0;i<achievements.Count;i++)
            {
                // A hidden achievement gets a tile only once it is unlocked; visible ones are
                // always listed, locked or not.
                if (achievements[i].Hidden)
                {
                    bool complete = GlobalAchievementTracker.IsChallengeUnlocked(achievements[i]);
                    if(!complete)
                    {
                        continue;
                    }
                }
                UIAchievementGridItem achievementItem = ActivateClone<UIAchievementGridItem>();
                achievementItem.gameObject.SetActive(true);
                achievementItem.SetAchievementData(achievements[i]);
            }
        }
    }
}
