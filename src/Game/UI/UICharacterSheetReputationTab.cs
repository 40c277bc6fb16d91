/*
 * Drives the character sheet's reputation tab. On enable it reloads the party selector row; when
 * the option to display companion relationship info is off, it forces the selection to the player
 * character, hides the companion relationships parent and disables every selector button that does
 * not hold a Player. UpdateSelectorEnabledStates runs on enable, again from OnPopulateComplete
 * once the reloaded row is filled, and on disable, where it re-enables all buttons. The static
 * IsEnabled mirrors whether the tab is active.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using UnityEngine;

    public class UICharacterSheetReputationTab : OnyxBehavior
    {
        [SerializeField]
        private UIPartyPopulator m_selectorRow;
        [SerializeField]
        private GameObject m_playerCompanionRelationshipsParent;

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            m_selectorRow.OnPopulateComplete.UnsubscribeSafe(new System.Action<UIPartyPopulator>(this.OnPopulateComplete));
            m_selectorRow.ReloadPartyMembers(false);
            // Passing true re-enables every button, because the branch that restricts buttons to
            // the player needs isDisabling to be false.
            this.UpdateSelectorEnabledStates(true);
            IsEnabled = false;
        }

        protected override void OnyxEnable()
        {
            // IsEnabled is set before base.OnyxEnable, so anything the base enable triggers
            // already sees the tab as enabled.
            IsEnabled = true;
            base.OnyxEnable();
            if (!GameState.Option.DisplayCompanionRelationshipInfo)
            {
                SingletonBehavior<UIGlobalSelectAPartyMember>.Instance.SelectedObject = GameState.PlayerCharacter.GetComponent<CharacterStats>();
                this.m_playerCompanionRelationshipsParent.SetActive(false);
            }
            else
            {
                this.m_playerCompanionRelationshipsParent.SetActive(true);
            }
            this.m_selectorRow.OnPopulateComplete.Subscribe(new System.Action<UIPartyPopulator>(this.OnPopulateComplete));
            this.m_selectorRow.ReloadPartyMembers(true);
            this.UpdateSelectorEnabledStates(false);
            TutorialManager.STriggerTutorialsOfType(TutorialEventType.ReputationUI);
        }

        private void OnPopulateComplete(UIPartyPopulator sender)
        {
            this.UpdateSelectorEnabledStates(false);
        }

        private void UpdateSelectorEnabledStates(bool isDisabling)
        {
            // If no active selector holds the sheet's current selection, or the row has no active
            // children, the sheet falls back to the player character's stats.
            bool selectionNotShown = true;
            foreach (GameObject selectorObject in this.m_selectorRow.ActiveChildren)
            {
                ISelectAnObjectMutable<CharacterStats> selector = selectorObject.GetComponent<ISelectAnObjectMutable<CharacterStats>>();
                UIIsButton button = selectorObject.GetComponent<UIIsButton>();
                // With the option off and outside a disable pass, a button stays clickable only
                // when its selected object has a Player component. In every other case all buttons
                // are enabled.
                if (!GameState.Option.DisplayCompanionRelationshipInfo && (base.enabled && !isDisabling))
                {
                    button.SetEnabled(selector.SelectedObject.GetComponent<Player>() != null);
                }
                else
                {
                    button.SetEnabled(true);
                }
                if (selector.SelectedObject == UISingletonHudWindow<UICharacterSheetManager>.Instance.SelectedObject)
                {
                    selectionNotShown = false;
                }
            }
            if (selectionNotShown)
            {
                UISingletonHudWindow<UICharacterSheetManager>.Instance.SelectedObject = GameState.PlayerCharacter.Stats;
            }
        }

        public static bool IsEnabled { get; private set; }
    }
}
