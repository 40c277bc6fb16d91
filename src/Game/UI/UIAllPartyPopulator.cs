/*
 * Fills cloned child widgets with party members chosen by inspector flags. The list is rebuilt
 * when the component is enabled, and again on each parent selection change while the selected
 * character is excluded. Each kept member goes to the next clone in order, and Populate then
 * receives the number of clones filled.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    [ClassTooltip("Populates a child for each party member, including currently-inactive party members.")]
    public class UIAllPartyPopulator : UIParentSelectorListenerPopulator<CharacterStats>
    {
        /// <summary>
        /// Repopulate sorts each member into the first matching category (player, companion,
        /// player-made, other), and only that category's flags decide whether it is kept.
        /// </summary>
        [UnityEngine.SerializeField] private bool m_includeAdventurers = false;
        [UnityEngine.SerializeField] private bool m_includeSidekicks = false;
        [UnityEngine.SerializeField] private bool m_includePlayer = true;
        [UnityEngine.SerializeField] private bool m_includeCompanions = true;
        [UnityEngine.SerializeField] private bool m_excludeSelectedCharacter = true;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Repopulate();
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);

            if (m_excludeSelectedCharacter)
            {
                Repopulate();
            }
        }

        private void Repopulate()
        {
            int index = 0;

            List<PartyMemberData> allMembers = PartyManager.Instance.GetAllPartyMembers();
            foreach (PartyMemberData member in allMembers)
            {
                // Secondary party members are skipped before any flag is consulted.
                if (member.IsSecondaryPartyMember()) { continue; }

                if (member.IsPlayer)
                {
                    if (!m_includePlayer) { continue; }
                }
                else if (member.IsCompanion)
                {
                    if (!m_includeCompanions) { continue; }
                    // A companion who is also a sidekick is kept only if both the companion and
                    // the sidekick flags are set.
                    if (member.IsSidekick && !m_includeSidekicks) { continue; }
                }
                else if (member.IsPlayerMade)
                {
                    if (!m_includeAdventurers) { continue; }
                }
                else
                {
                    // Members that are not the player, not companions and not player-made are
                    // governed by the sidekick flag.
                    if (!m_includeSidekicks) { continue; }
                }

                // Matches the object ID of the selected character's game object against the
                // member's reference guid, so the currently selected character gets no clone.
                if (m_excludeSelectedCharacter && InstanceID.GetObjectID(ComponentUtils.GetGameObject(ParentSelector.SelectedObject)) == member.PartyMemberReferenceGuid)
                {
                    continue;
                }

                // The index advances only for kept members, so filled clones are contiguous from
                // 0; five members with two skipped fill clones 0 to 2.
                ISelectAnObjectMutable<PartyMemberData> child = ActivateClone<ISelectAnObjectMutable<PartyMemberData>>(index++);
                if (child != null)
                {
                    child.SelectedObject = member;
                }
            }

            // Runs after the loop, so Populate gets the final count (3 in the example above), not
            // the size of the party list.
            Populate(index);
        }
    }
}
