/*
 * Shows how many challenges of the configured type are completed out of how many exist, recounting
 * each time the object is enabled. The text is one string-table entry followed by a string-table
 * format that receives the completed count and the total.
 */
using Game.GameData;
using TMPro;

namespace Game.UI
{
    [UnityEngine.RequireComponent(typeof(TMP_Text))]
    public class UICompletedGodChallengesLabel : Onyx.OnyxBehavior
    {
        [UnityEngine.SerializeField]
        private GodChallengeType m_includeType = GodChallengeType.God;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            int count = 0;

            foreach (var godChallenge in CustomGameDataLookup.GetAllGodChallenges())
            {
                if(godChallenge.Type == m_includeType)
                {
                    count++;
                }
            }

            var label = this.GetComponent<TMP_Text>();
            label.text = GuiStringTable.GetText(606) + " " + GuiStringTable.Format(451, GlobalAchievementTracker.GetCompletedGodChallengeCount(m_includeType), count);
        }
    }
}
