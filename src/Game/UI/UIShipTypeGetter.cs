/*
 * Label that shows the ship type name of the ship picked by the parent selector, updated on each
 * selection change.
 */
using Game.GameData;
using UnityEngine;
using TMPro;

namespace Game.UI
{
    [RequireComponent(typeof(TextMeshPro))]
    public class UIShipTypeGetter : UIParentSelectorListener<ShipConfiguration>
    {
        private TextMeshPro m_label;

        protected override void NotifySelectionChanged(ShipConfiguration selection)
        {
            base.NotifySelectionChanged(selection);

            UpdateText();
        }

        private void UpdateText()
        {
            if (this.m_label == null)
            {
                this.m_label = GetComponent<TextMeshPro>();
            }

            // A null selection clears the label rather than keeping the previous ship's type.
            this.m_label.text = ParentSelector.SelectedObject == null ? null : ParentSelector.SelectedObject.ShipData.GetShipTypeName();
        }
    }
}
