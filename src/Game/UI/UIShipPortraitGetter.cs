/*
 * Loads the selected ship's portrait into the sibling UIDynamicLoadTexture, or clears it with an
 * empty path when nothing is selected.
 */
using UnityEngine;
namespace Game.UI
{
  [RequireComponent(typeof(UIDynamicLoadTexture))]
  public class UIShipPortraitGetter : UIParentSelectorListener<ShipConfiguration>
  {
    private UIDynamicLoadTexture m_texture = null;

    protected override void NotifySelectionChanged(ShipConfiguration selection)
    {
      base.NotifySelectionChanged(selection);
      if (m_texture == null)
      {
        m_texture = GetComponent<UIDynamicLoadTexture>();
      }

      if (selection != null)
      {
        m_texture.SetPath(ParentSelector.SelectedObject.ShipData.ShipPortrait);
      }
      else
      {
        m_texture.SetPath(string.Empty);
      }
    }
  }
}
