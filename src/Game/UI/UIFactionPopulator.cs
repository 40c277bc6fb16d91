/*
 * Each time it is enabled, it lists factions as cloned children. The loaded faction data is
 * filtered by the hide flag, by the major and minor inspector flags, and by the player's current
 * reputation with each faction.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Populates a child for each faction in the game.")]
    public class UIFactionPopulator : UIPopulator
    {
        [UnityEngine.SerializeField] private bool m_includeMajor = true;
        [UnityEngine.SerializeField] private bool m_includeMinor = true;
        /// <summary>
        /// When set, a faction is left out if it sits at the default rank with zero percent on both
        /// the negative and the positive axis.
        /// </summary>
        [UnityEngine.SerializeField] private bool m_ignoreDefault = true;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Repopulate();
        }

        private void Repopulate()
        {
            var list = new List<FactionGameData>();
            ResourceManager.GetGameDataObjects(list);
            Populate(0);

            for (int i = 0; i < list.Count; ++i)
            {
                var faction = list[i];
                // Factions hidden from the reputation UI are dropped before the major or minor
                // flags are checked.
                if (faction.HideFromReputationUI) { continue; }

                // A major faction needs m_includeMajor, and any other faction needs
                // m_includeMinor.
                if ((faction.IsMajorFaction && m_includeMajor)
                    || (!faction.IsMajorFaction && m_includeMinor))
                {
                    Reputation reputation = ReputationManager.Instance.GetReputation(faction);
                    // A faction with no reputation entry, or whose rank is null or empty, gets no
                    // child.
                    if (reputation != null)
                    {
                        ReputationRankGameData rank = reputation.GetRank();
                        if (!rank.IsNullOrEmpty())
                        {
                            if (m_ignoreDefault && rank.RankType == RankType.Default
                                && reputation.GetReputationPct(Axis.Negative) == 0
                                && reputation.GetReputationPct(Axis.Positive) == 0)
                            {
                                continue;
                            }

                            var child = ActivateClone<ISelectAnObjectMutable<FactionGameData>>();
                            if (child != null)
                            {
                                child.SelectedObject = faction;
                            }
                        }
                    }
                }
            }
        }
    }
}
