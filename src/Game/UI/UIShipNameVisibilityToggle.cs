/*
 * Keeps a checkbox in step with the selected ship's DisplayShipName flag in both directions. The
 * parent selector is found once on awake. Each selection change sets the checkbox from the ship,
 * and toggling the checkbox writes its state back to the ship.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.UI
{
  public class UIShipNameVisibilityToggle : OnyxBehavior
  {
    public UIMultiSpriteImageButton ShipNameVisibilityCheckbox = null;

    private ISelectAnObject<ShipConfiguration> m_parentSelector;

    protected override void OnyxAwake()
    {
      base.OnyxAwake();

      if(ShipNameVisibilityCheckbox)
      {
        ShipNameVisibilityCheckbox.OnToggleStateChanged.Subscribe(OnClickShipNameToggle);
      }

      m_parentSelector = UIWindowManager.FindParentISelectAnObject<ShipConfiguration>(transform);
      if(m_parentSelector != null)
      {
        m_parentSelector.OnSelectedObjectChanged.Subscribe(OnSelectionChanged);

        // Runs once now so the checkbox reflects a ship that was already selected.
        OnSelectionChanged();
      }
    }

    protected override void OnyxDestroy()
    {
      if(m_parentSelector != null && m_parentSelector.OnSelectedObjectChanged != null)
      {
        m_parentSelector.OnSelectedObjectChanged.Unsubscribe(OnSelectionChanged);
      }

      if(ShipNameVisibilityCheckbox)
      {
        ShipNameVisibilityCheckbox.OnToggleStateChanged.Unsubscribe(OnClickShipNameToggle);
      }

      base.OnyxDestroy();
    }

    private void OnClickShipNameToggle(UIMultiSpriteImageButton button, bool state)
    {
      // Needs a selected ship to write to.
      m_parentSelector.SelectedObject.DisplayShipName = state;
    }

    private void OnSelectionChanged()
    {
      if(ShipNameVisibilityCheckbox && m_parentSelector != null && m_parentSelector.SelectedObject != null)
      {
        ShipNameVisibilityCheckbox.SetToggleState(m_parentSelector.SelectedObject.DisplayShipName);
      }
    }
  }
}
