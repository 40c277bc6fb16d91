/*
 * Shows the selected ship's minimum crew size as a formatted label, using 0 when nothing is
 * selected.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
  [RequireComponent(typeof(TMP_Text))]
  public class UIShipMinimumCrewGetter : UIParentSelectorListener<ShipConfiguration>
  {
    #region Private Members

    private TMP_Text m_label = null;

    #endregion

    #region Public Overrides

    protected override void NotifySelectionChanged(ShipConfiguration selection)
    {
      base.NotifySelectionChanged(selection);

      // The label is fetched on first use, because this class has no awake step of its own.
      if (m_label == null)
      {
        m_label = GetComponent<TMP_Text>();
      }

      int crew = ParentSelector.SelectedObject == null ? 0 : ParentSelector.SelectedObject.ShipData.MinimumCrewSize;
      m_label.text = GuiStringTable.Format(2586, GuiStringTable.GetText(4501), IntUtils.ToStringObfuscate(crew));
    }

    #endregion
  }
}
