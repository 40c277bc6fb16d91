/*
 * Selectable ship entry inside a parent selector: it holds one ship configuration, hands it to the
 * parent when clicked, and lights its toggle button whenever the parent's selection matches its
 * own ship.
 */
using Onyx;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class UIShipSelectorWidget : UIParentSelectorListener<ShipConfiguration>, ISelectAnObjectMutable<ShipConfiguration>
    {
        private ShipConfiguration m_selectedObject;
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        private UIMultiSpriteImageButton m_button;

        #region ISelectAnObjectMutable implementation

        public ShipConfiguration SelectedObject
        {
            get
            {
                return this.m_selectedObject;
            }
            set
            {
                // Assigning the value already held raises no change event.
                if (this.m_selectedObject != value)
                {
                    this.m_selectedObject = value;
                    this.OnSelectedObjectChanged.Trigger();
                }
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return this.m_onSelectedObjectChanged;
            }
        }

        private void OnClick()
        {
            // Nothing happens when the parent selector is missing or cannot be written to.
            ISelectAnObjectMutable<ShipConfiguration> mutableParentSelector = this.ParentSelector as ISelectAnObjectMutable<ShipConfiguration>;

            if (mutableParentSelector != null)
            {
                mutableParentSelector.SelectedObject = this.SelectedObject;
            }
        }

        protected override void NotifySelectionChanged(ShipConfiguration selection)
        {
            base.NotifySelectionChanged(selection);

            bool isSelected = selection == this.SelectedObject;

            // The button is looked up on the first notification and cached for later ones.
            if (this.m_button == null)
            {
                this.m_button = this.GetComponent<UIMultiSpriteImageButton>();
            }

            // Each widget under the parent runs this on a change, so widgets not holding the
            // chosen ship toggle off.
            this.m_button.SetToggleState(isSelected);
        }

        #endregion
    }
}
