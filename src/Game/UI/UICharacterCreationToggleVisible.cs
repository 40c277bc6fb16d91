/*
 * Shows or hides ShowElement to match the toggle state of m_button. The handler is subscribed on
 * awake and removed on destroy, so the element follows every toggle change while this component
 * lives.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    // check for a specific button
    public class UICharacterCreationToggleVisible : OnyxBehavior
    {
        [Tooltip("The button that triggers the dropdown to expand when clicked.")]
        [SerializeField]
        private UIMultiSpriteImageButton m_button;

        public GameObject ShowElement;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_button.OnToggleStateChanged.Subscribe(ToggleDropdown);
        }

        protected override void OnyxDestroy()
        {
            m_button.OnToggleStateChanged.UnsubscribeSafe(ToggleDropdown);

            base.OnyxDestroy();
        }

        private void ToggleDropdown(UIMultiSpriteImageButton button, bool toggleState)
        {
            // Toggled on shows the element, toggled off hides it.
            ShowElement.SetActive(toggleState);
        }
    }
}
