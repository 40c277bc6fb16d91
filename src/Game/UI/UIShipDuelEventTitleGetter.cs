/*
 * Sets the attached TextMeshPro label to the selected ship duel event's display name, or to an
 * empty string when no event is selected.
 */
using System;
using JetBrains.Annotations;
using TMPro;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    [UnityEngine.RequireComponent(typeof(TextMeshPro))]
    public class UIShipDuelEventTitleGetter : UIParentSelectorListener<ShipDuelEventInstance>
    {
        private TextMeshPro m_label;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_label = GetComponent<TextMeshPro>();
        }

        protected override void NotifySelectionChanged(ShipDuelEventInstance selection)
        {
            base.NotifySelectionChanged(selection);

            if (selection != null)
            {
                m_label.text = IDisplayNameUtilities.GetName(selection);
            }
            else
            {
                m_label.text = string.Empty;
            }
        }
    }
}
