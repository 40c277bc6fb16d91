/*
 * Lets the player pick resupply amounts on three sliders, shows their combined gold cost, and
 * sends the chosen amounts to the buy grid. Awake subscribes to the buttons and sliders, then
 * hides the panel. OnDestroy removes those subscriptions. Show activates the root and calls Init
 * on each slider. Every slider change recomputes the gold label. Both close buttons only hide the
 * panel, while add-to-cart sends all three sliders' amounts before hiding.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIStoreResupply : MonoBehaviour
    {
        [SerializeField] private UIResourceSlider MedicineSlider;
        [SerializeField] private UIResourceSlider AmmoSlider;
        [SerializeField] private UIResourceSlider RepairSlider;
        [SerializeField] private UIImageButtonRevised ExitButton;
        [SerializeField] private UIMultiSpriteImageButton CloseButton;
        [SerializeField] private UIMultiSpriteImageButton AddToCartButton;
        [SerializeField] private TMPro.TextMeshPro GoldAmountLabel;
        public GameObject Root;

        private void Awake()
        {
            UIEventListener.Get(ExitButton.gameObject).onClick += OnCloseButtonPressed;
            CloseButton.onClick += OnCloseButtonPressed;
            AddToCartButton.onClick += OnAddToCartButtonPressed;

            MedicineSlider.OnChanged += OnSliderChanged;
            AmmoSlider.OnChanged += OnSliderChanged;
            RepairSlider.OnChanged += OnSliderChanged;
            // The panel starts hidden even though its handlers are already subscribed, so it only
            // appears after an explicit Show.
            Hide();
        }

        private void OnDestroy()
        {
            // Unity's overloaded bool check is false for components destroyed earlier in teardown,
            // so only live objects are unsubscribed.
            if (ExitButton)
            {
                UIEventListener.Get(ExitButton.gameObject).onClick -= OnCloseButtonPressed;
            }
            if (CloseButton)
            {
                CloseButton.onClick -= OnCloseButtonPressed;
            }
            if (AddToCartButton)
            {
                AddToCartButton.onClick -= OnAddToCartButtonPressed;
            }
            if (MedicineSlider)
            {
                MedicineSlider.OnChanged -= OnSliderChanged;
            }

            if (AmmoSlider)
            {
                AmmoSlider.OnChanged -= OnSliderChanged;
            }


            if (RepairSlider)
            {
                RepairSlider.OnChanged -= OnSliderChanged;
            }
        }

        public void Show()
        {
            Root.SetActive(true);
            MedicineSlider.Init();
            AmmoSlider.Init();
            RepairSlider.Init();
        }

        public void Hide()
        {
            Root.SetActive(false);
        }

        /// <summary>
        /// The passed value is ignored; the total is rebuilt from all three sliders so the others'
        /// costs are kept, e.g. 10 + 25 + 0 gives 35 gold.
        /// </summary>
        private void OnSliderChanged(int value)
        {
            int cost = 0;
            cost += MedicineSlider.TotalCost;
            cost += AmmoSlider.TotalCost;
            cost += RepairSlider.TotalCost;

            GoldAmountLabel.text = GuiStringTable.FormatMoneyColored(cost);
        }

        private void OnCloseButtonPressed(GameObject go)
        {
            Hide();
        }


        private void OnAddToCartButtonPressed(GameObject go)
        {
            // Each slider sends its own amount, and the panel closes only after all three have
            // been sent.
            MedicineSlider.SendToBuyGrid();
            AmmoSlider.SendToBuyGrid();
            RepairSlider.SendToBuyGrid();
            Hide();
        }
    }
}
