/*
 * Keeps a toggle button in step with whether one equipment slot is visible on the selected
 * character's NPCAppearance. It also writes the button's state back when the player toggles it.
 * OnyxAwake caches the button and subscribes to its toggle event. NotifySelectionChanged copies
 * the slot visibility into the button. OnToggleStateChanged pushes the new state to the appearance
 * of whichever character the parent selector holds at that moment.
 */
using Game.GameData;
using System;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// The attached button toggles the visibility of a specified equipment slot on the selected character.
    /// </summary>
    [ClassTooltip("The attached button toggles the visibility of a specified equipment slot on the selected character.")]
    public class UICharacterEquipmentSlotVisibilityToggle : UIParentSelectorListener<CharacterStats>
    {
        #region Fields
        /// <summary>
        /// The slot to toggle.
        /// </summary>
        [Tooltip("The slot to toggle.")]
        [SerializeField]
        private EquipmentSlot m_slot = default;

        /// <summary>
        /// The component of the button that has this script on it.
        /// </summary>
        private UIMultiSpriteImageButton m_button;
        #endregion


        #region Service Lifetime
        /// <summary>
        /// Called when the attached GameObject wakes for the first time.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // The button must be on the same GameObject, because later calls use m_button without
            // a null check.
            m_button = GetComponent<UIMultiSpriteImageButton>();
            m_button.OnToggleStateChanged.Subscribe(OnToggleStateChanged);
        }
        #endregion


        #region Helpers
        /// <summary>
        /// Handler for the button's toggle state changed event.
        /// </summary>
        private void OnToggleStateChanged(UIMultiSpriteImageButton sender, bool state)
        {
            // The appearance is looked up when the event fires rather than cached, so the toggle
            // always acts on the current selection. Characters without an NPCAppearance are
            // ignored.
            NPCAppearance appearance = ComponentUtils.GetComponent<NPCAppearance>(ParentSelector.SelectedObject);
            if (appearance)
            {
                appearance.SetSlotVisibility(m_slot, state);
            }
        }
        #endregion


        #region UIParentSelectorListener
        /// <summary>
        /// Sets the toggle state of the button to the slot visibility of the selected character.
        /// </summary>
        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);

            // A selection without an NPCAppearance, including no selection, disables the button
            // instead of showing a toggle state.
            NPCAppearance appearance = ComponentUtils.GetComponent<NPCAppearance>(selection);
            if (!appearance)
            {
                m_button.SetEnabled(false);
                return;
            }
            m_button.SetEnabled(true);
            m_button.SetToggleState(appearance.GetSlotVisibility(m_slot));
        }
        #endregion
    }
}
