/*
 * Tab button that selects which party inventory the store page shows, is active only on the Store
 * page, and lights its toggle when its Action is being viewed.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIStoreViewingButton : MonoBehaviour
    {
        public PartyInventoryType Action;

        private UIMultiSpriteImageButton m_button;

        private void Awake()
        {
            m_button = GetComponent<UIMultiSpriteImageButton>();
            UISingletonHudWindow<UIStoreManager>.Instance.OnPageChanged += OnPageChanged;
            UISingletonHudWindow<UIStoreManager>.Instance.StorePage.OnViewingChanged += OnViewingChanged;
            // Syncs the toggle with the page's current view at once, before any change event
            // arrives.
            OnViewingChanged(UISingletonHudWindow<UIStoreManager>.Instance.StorePage.ViewingPage);
        }

        private void OnPageChanged(UIStorePageType page)
        {
            this.gameObject.SetActive(page == UIStorePageType.Store);
        }


        private void OnClick()
        {
            UISingletonHudWindow<UIStoreManager>.Instance.StorePage.ChangePlayerViewing(Action);
        }

        private void OnViewingChanged(PartyInventoryType tab)
        {
            // If no UIMultiSpriteImageButton was found in Awake, the toggle update is skipped.
            if (m_button)
            {
                m_button.SetToggleState(tab == Action);
            }
        }
    }
}
