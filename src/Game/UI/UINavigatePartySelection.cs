/*
 * When clicked, moves the parent character selection to the next or previous primary party member.
 * Inside a character sheet, the sheet manager singleton performs the move; elsewhere the parent
 * selector is set directly from PartyManager's neighbour lookup.
 */
using System;
using JetBrains.Annotations;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    [ClassTooltip("If the parent selector is selecting a party member, navigates the selection through the party when clicked.")]
    public class UINavigatePartySelection : Onyx.OnyxBehavior
    {
        [UnityEngine.Tooltip("The direction to move the selection.")]
        public bool Forward = true;

        private UICharacterSheetManager m_parentCharacterSheet;
        private ISelectAnObjectMutable<CharacterStats> m_parentSelector;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Both parents are looked up once on awake, and whether a character sheet was found
            // decides which path OnClick takes.
            m_parentCharacterSheet = GetComponentInParent<UICharacterSheetManager>();
            m_parentSelector = GetComponentInParent<ISelectAnObjectMutable<CharacterStats>>();
        }

        private void OnClick()
        {
            var other = ComponentUtils.GetComponent<PartyMember>(m_parentSelector.SelectedObject);
            // Nothing happens unless the current selection carries a PartyMember component.
            if (other != null)
            {
                if (m_parentCharacterSheet != null)
                {
                    // let the parent UI handle it
                    UISingletonHudWindow<UICharacterSheetManager>.Instance.TryToSelectCharacter(-1, !Forward, Forward);
                }
                else
                {
                    // Forward takes the next primary member and otherwise the previous one; the
                    // result's CharacterStats becomes the new selection.
                    var result = Forward ? PartyManager.Instance.GetNextPrimaryPartyMember(other) : PartyManager.Instance.GetPreviousPrimaryPartyMember(other);
                    m_parentSelector.SelectedObject = ComponentUtils.GetComponent<CharacterStats>(result);
                }
            }
        }
    }
}
