/*
 * Wraps one checkbox, label and sprite as a legend entry whose state starts true. Clicks on the
 * checkbox update the stored state and are re-raised through OnToggleStateChanged, while
 * SetToggleState changes the checkbox without its callback, so changes made from code don't reach
 * listeners.
 */
using Onyx;

namespace Game.UI
{
    using UnityEngine;
    using TMPro;

    public class UIWorldMapOverviewLegendToggle : MonoBehaviour
    {
        public bool RequiresPlayerToHaveSeen = false;

        [SerializeField] private UIMultiSpriteImageButton m_checkbox;
        [SerializeField] private TextMeshPro m_label;
        [SerializeField] private UISprite m_sprite;
        public readonly OnyxEvent<UIMultiSpriteImageButton, bool> OnToggleStateChanged = new OnyxEvent<UIMultiSpriteImageButton, bool>();

        private bool m_state = true;

        public bool State => m_state;
        /// <summary>
        /// An entry with no sprite reports an empty name, which is still used as its legend key.
        /// </summary>
        public string SpriteName => m_sprite != null ? m_sprite.spriteName : string.Empty;
        public UIMultiSpriteImageButton Checkbox => m_checkbox;

        public void SetToggleState(bool state)
        {
            m_checkbox.SetToggleStateNoCallback(state);
            m_state = state;
        }

        public void SetText(string text)
        {
            if (m_label != null)
            {
                m_label.text = text;
            }
        }

        private void Awake()
        {
            // The initial true state is pushed to the checkbox before subscribing, so this
            // forwarder never sees that first set.
            m_checkbox.SetToggleState(m_state);
            m_checkbox.OnToggleStateChanged.Subscribe(OnCheckboxToggleStateChanged);
        }

        private void OnDestroy()
        {
            if (m_checkbox != null)
            {
                m_checkbox.OnToggleStateChanged.UnsubscribeSafe(OnCheckboxToggleStateChanged);
            }
        }

        private void OnCheckboxToggleStateChanged(UIMultiSpriteImageButton sender, bool toggleState)
        {
            m_state = toggleState;
            OnToggleStateChanged.Trigger(sender, toggleState);
        }
    }
}
