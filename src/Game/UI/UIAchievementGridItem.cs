/*
 * Fills one achievement tile with its name, description, icon and new game bonus point reward, and
 * dims the whole tile while the achievement is still locked.
 */
using System.IO;

using UnityEngine;

namespace Game.UI
{
    public class UIAchievementGridItem : MonoBehaviour
    {
        public TMPro.TextMeshPro Title;
        public TMPro.TextMeshPro Description;
        public UISprite IconSprite;
        public UISprite NewGameBonusIconSprite;
        public TMPro.TextMeshPro NewGameBonusValue;
        
        public void SetAchievementData(GameData.AchievementGameData achievement)
        {
            bool completed = GlobalAchievementTracker.IsChallengeUnlocked(achievement);
            // Locked achievements draw every text and sprite at half alpha; unlocked ones are
            // fully opaque.
            float alpha = completed ? 1.0f : 0.5f;
            Title.text = achievement.GetDisplayName();
            Title.alpha = alpha;
            Description.text = achievement.GetDisplayDescription();
            Description.alpha = alpha;
            // The icon path is reduced to its file name without extension to match a sprite name.
            IconSprite.spriteName = Path.GetFileNameWithoutExtension(achievement.Icon);
            IconSprite.alpha = alpha;
            NewGameBonusValue.text = achievement.NewGameBonusPoints.ToString();
            NewGameBonusValue.alpha = alpha;
            NewGameBonusIconSprite.alpha = alpha;
        }
    }
}
