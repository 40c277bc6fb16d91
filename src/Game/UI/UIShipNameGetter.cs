/*
 * Writes the selected ship's display name into the TextMeshPro label, optionally followed by its
 * formatted ship type, and clears the label when nothing is selected.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
  [RequireComponent(typeof(TextMeshPro))]
  public class UIShipNameGetter : UIParentSelectorListener<ShipConfiguration>
  {
    [Tooltip("If set, includes the type of the ship after the name.")]
    [SerializeField]
    private bool m_includeType = false;
    private TextMeshPro m_label = null;

    protected override void NotifySelectionChanged(ShipConfiguration selection)
    {
      base.NotifySelectionChanged(selection);

      if (m_label == null)
      {
        m_label = GetComponent<TextMeshPro>();
      }

      if (selection != null)
      {
        m_label.text = IDisplayNameUtilities.GetName(selection);
        if (m_includeType)
        {
          // Appended to the name, so the type text follows it in the same label.
          m_label.text += GuiStringTable.Format(1731, selection.ShipData.GetShipTypeName());
        }
      }
      else
      {
        m_label.text = string.Empty;
      }
    }
  }
}
