/*
 * A single popup showing one news package's title, description and image, with a close button and
 * a promo button. Awake records the instance and wires both clicks. Show fills the fields, turns
 * off the main menu and activates Root, while Hide reverses that. While Root is active, Update
 * fades the child panels in, or drops them to full transparency while any UI window is showing.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIPackagePopup : MonoBehaviour
    {
        /// <summary>
        /// Holds the most recently awakened popup; OnDestroy clears it only if it still points at
        /// this one.
        /// </summary>
        public static UIPackagePopup Instance { get; private set; }

        [SerializeField] private GameObject Root;
        [SerializeField] private TMPro.TextMeshPro NewsTitle;
        [SerializeField] private TMPro.TextMeshPro NewsDescription;
        [SerializeField] private UIMultiSpriteImageButton CloseButton;
        [SerializeField] private UIMultiSpriteImageButton PromoButton;
        [SerializeField] private UITexture Image;
        [SerializeField] private Texture2D DefaultTexture;

        PackageModel package;

        private UIPanel[] panels;

        void Awake()
        {
            Instance = this;
            package = null;
            // Panels are gathered once in Awake, so panels added later are not faded by Update.
            panels = GetComponentsInChildren<UIPanel>();

            UIEventListener.Get(CloseButton).onClick += OnButtonClicked;
            UIEventListener.Get(PromoButton).onClick += OnPromoClicked;
        }
        void Update()
        {
            if (Root.activeInHierarchy == false)
                return;

            // set the alpha on the panels
            if (panels != null)
            {
                foreach (UIPanel panel in panels)
                {
                    // A showing window forces alpha 0 every frame. Otherwise alpha rises by 1.5
                    // per unscaled second, so a hidden panel fades in over about two thirds of a
                    // second even while game time is paused.
                    if (UIWindowManager.Instance.AnyWindowShowing())
                        panel.alpha = 0;
                    else
                        panel.alpha = Mathf.Clamp01(panel.alpha + (Time.unscaledDeltaTime * 1.5f));
                }
            }
        }
        void OnDestroy()
        {

            if (Instance == this)
                Instance = null;

            if (CloseButton)
                UIEventListener.Get(CloseButton).onClick -= OnButtonClicked;
            if (PromoButton)
                UIEventListener.Get(PromoButton).onClick -= OnPromoClicked;
        }
        /// <summary>
        /// Closing marks every package as read and saves, not just the one on screen.
        /// </summary>
        private void OnButtonClicked(GameObject go)
        {
            // mark this popup as viewed
            UINewsManager.Instance.MarkAllPackagesAsReadAndSave();
            Hide();
        }
        private void OnPromoClicked(GameObject go)
        {
            if (package.Link != null)
            {
                package.Link.Click();
            }
        }
        public bool IsVisible
        {
            get { return Root.activeInHierarchy; }
        }
        public void Show(PackageModel model)
        {
            package = model;
            NewsTitle.text = model.Title;
            NewsDescription.text = model.Desc;
            // Falls back to DefaultTexture when the package has no image.
            Image.mainTexture = (model.Image != null) ? model.Image : DefaultTexture;

            // Unity's object truth test skips a main menu manager that is absent or destroyed.
            UIMainMenuManager mainMenu = UIMainMenuManager.Instance;
            if (mainMenu)
            {
                mainMenu.MenuActive = false;
                mainMenu.SetButtonsEnabled(false);
            }
            Root.SetActive(true);
        }
        /// <summary>
        /// Clears the stored package and hands input back to the main menu.
        /// </summary>
        public void Hide()
        {
            Root.SetActive(false);
            package = null;

            UIMainMenuManager mainMenu = UIMainMenuManager.Instance;
            if (mainMenu)
            {
                mainMenu.MenuActive = true;
                mainMenu.SetButtonsEnabled(true);
            }
        }
    }
}
