/*
 * Keeps a store tab button's toggle state in step with the store manager's current page, and
 * switches the manager to this button's tab when the button is clicked.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIStorePageButton : MonoBehaviour
    {
        public UIStorePageType TabType;

        UIMultiSpriteImageButton m_button;

        private void Start()
        {
            m_button = GetComponent<UIMultiSpriteImageButton>();
            UISingletonHudWindow<UIStoreManager>.Instance.OnPageChanged += OnPageChanged;
            // Syncs the toggle once at start, because the subscription above only reports later
            // page changes.
            OnPageChanged(UISingletonHudWindow<UIStoreManager>.Instance.Page);
        }

        private void OnClick()
        {
            UISingletonHudWindow<UIStoreManager>.Instance.Page = TabType;
        }

        private void OnPageChanged(UIStorePageType page)
        {
            m_button.SetToggleStateNoCallback(page == TabType);
        }
    }
}
