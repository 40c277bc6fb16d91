/*
 * Sets the attached TextMeshPro label to the selected vendor's display name, falling back to GUI
 * string 745 when no vendor is selected.
 */
using System;
using JetBrains.Annotations;
using TMPro;

namespace Game.UI
{
    [UsedImplicitly]
    [Serializable]
    public class UIVendorNameGetter : UIParentSelectorListener<Vendor>
    {
        private TextMeshPro m_label;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_label = GetComponent<TextMeshPro>();
        }

        protected override void NotifySelectionChanged(Vendor selection)
        {
            base.NotifySelectionChanged(selection);
            m_label.text = (selection != null) ? IDisplayNameUtilities.GetName(selection) : GuiStringTable.GetText(745);
        }
    }
}
