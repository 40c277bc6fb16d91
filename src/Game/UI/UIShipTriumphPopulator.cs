/*
 * Fills a list with one UIShipTriumphIcon clone per triumph held by ShipManager, rebuilt on each
 * enable, and keeps an optional checkbox bound to ShipManager.DisplayTriumphs.
 */
using Onyx;

namespace Game.UI
{
    public class UIShipTriumphPopulator : UIPopulator
    {
        public UIMultiSpriteImageButton TriumphToggleCheckbox;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (TriumphToggleCheckbox)
            {
                TriumphToggleCheckbox.OnToggleStateChanged.Subscribe(OnClickTriumphToggle);
            }

            // Runs on every enable, so triumphs gained while the panel was hidden appear when it
            // reopens.
            InitializeTriumphs();
            UpdateTriumphVisibility();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if (TriumphToggleCheckbox)
            {
                TriumphToggleCheckbox.OnToggleStateChanged.Unsubscribe(OnClickTriumphToggle);
            }
        }

        private void InitializeTriumphs()
        {
            // Populate(0) comes first, then one clone is activated per triumph in ShipManager's
            // list order.
            Populate(0);
            
            var triumphList = SingletonBehavior<ShipManager>.Instance.Triumphs;

            for (int i = 0; i < triumphList.Count; i++)
            {
                AddTriumph(triumphList[i]);
            }
        }

        private void AddTriumph(GameData.ShipTriumphGameData triumphData)
        {
            var instance = ActivateClone();

            var iconWidget = instance.GetComponent<UIShipTriumphIcon>();
            // A clone without the icon component is kept but left without data.
            if (iconWidget != null)
            {
                iconWidget.SelectedObject = triumphData;
            }
        }

        private void UpdateTriumphVisibility()
        {
            if (TriumphToggleCheckbox)
            {
                // Sets the checkbox from ShipManager's stored flag; nothing happens when no
                // checkbox is assigned.
                TriumphToggleCheckbox.SetToggleState(SingletonBehavior<ShipManager>.Instance.DisplayTriumphs);
            }
        }

        private void OnClickTriumphToggle(UIMultiSpriteImageButton button, bool state)
        {
            // Writes the checkbox state straight to ShipManager's flag.
            SingletonBehavior<ShipManager>.Instance.DisplayTriumphs = state;
        }
    }
}
