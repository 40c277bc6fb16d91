/*
 * Final page of character creation. Enabling it opens the ability selection window for the
 * manager's selected character, using the owner's saved ability selection states. It also listens
 * for that window to finish, and the reported result moves the creation flow back, forward or out.
 * Disabling the page removes the handler and hides the window.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;

namespace Game.UI
{
    /// <summary>
    /// Shows the ability tree for the character creation manager, which is the final page.
    /// </summary>
    public class UICharacterCreationShowAbilityTree : UICharacterCreationElement
    {
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // The subscription is made before the window is shown, so the handler is in place for
            // any result the window reports.
            UIAbilitySelectionManager abilitySelectStartManager = UISingletonHudWindow<UIAbilitySelectionManager>.Instance;

            //Subscribe to the OnAbilitySelectionsComplete event, which is how we find out if the player closed the ability selection window.
            abilitySelectStartManager.OnAbilitySelectionsComplete.Subscribe(OnAbilitySelectionClosed);

            //Show the ability selection window.
            abilitySelectStartManager.ShowLevelUpSelectionWindow(UISingletonHudWindow<UICharacterCreationManager>.Instance.SelectedObject, Owner.SelectedObject.AbilitySelectionStates);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // The handler is removed here rather than inside the handler itself, so it stays
            // attached for as long as the page is enabled.
            OnyxEventUtility.UnsubscribeSafe(UISingletonHudWindow<UIAbilitySelectionManager>.Instance.OnAbilitySelectionsComplete, OnAbilitySelectionClosed);
            UISingletonHudWindow<UIAbilitySelectionManager>.Instance.HideWindow(false);
        }

        /// <summary>
        /// Handles the next/prev buttons for this page.
        /// </summary>
        private void OnAbilitySelectionClosed(List<UnlockableAbility> selectedAbilities, UIAbilitySelectionManager.AbilitySelectionResult result)
        {
            // Previous and Canceled both step back one controller, and Exit cancels character
            // creation altogether. Every other result advances to the next controller.
            if (result == UIAbilitySelectionManager.AbilitySelectionResult.Previous || result == UIAbilitySelectionManager.AbilitySelectionResult.Canceled)
            {
                UISingletonHudWindow<UICharacterCreationManager>.Instance.PreviousController();
            }
            else if (result == UIAbilitySelectionManager.AbilitySelectionResult.Exit)
            {
                UISingletonHudWindow<UICharacterCreationManager>.Instance.HandleCharacterCreationCancel();
            }
            else
            {
                UISingletonHudWindow<UICharacterCreationManager>.Instance.NextController();
            }
        }
    }
}
