/*
 * Shows the hull or sail health of the parent selector's ship as an animated ticker number next to
 * its maximum. CurrentValue feeds the base ticker, and UpdateText writes the displayed value with
 * the rounded maximum, or the none text when the maximum is not positive.
 */
using TMPro;
using Onyx;
using UnityEngine;

namespace Game.UI
{
  [RequireComponent(typeof(TextMeshPro))]
  public class UIShipHealthGetter : UITickerNumber
  {
    [Tooltip("If checked, display the sail health, otherwise display the hull health")]
    public bool IsSailHealth = false;
    private ISelectAnObject<ShipConfiguration> m_parentSelector;
    private int m_lastMax = 0;

    public override float CurrentValue
    {
      get
      {
        if (m_parentSelector.SelectedObject != null)
        {
          return IsSailHealth ? m_parentSelector.SelectedObject.CurrentSailHealth : m_parentSelector.SelectedObject.CurrentHullHealth;
        }
        return 0f;
      }
    }

    public float MaxValue
    {
      get
      {
        if (m_parentSelector.SelectedObject != null)
        {
          return IsSailHealth ? m_parentSelector.SelectedObject.GetMaxSailHealth() : m_parentSelector.SelectedObject.GetMaxHullHealth();
        }
        return 0f;
      }
    }

    protected override void OnyxAwake()
    {
      base.OnyxAwake();
      m_parentSelector = UIWindowManager.FindParentISelectAnObject<ShipConfiguration>(transform);
    }

    protected override void OnyxUpdate()
    {
      base.OnyxUpdate();

      // Forces a redraw when the maximum changes, so a rise from 120 to 150 updates the text even
      // if the current value stays the same.
      if (m_lastMax != MaxValue)
      {
        UpdateText();
      }
    }

    protected override void UpdateText()
    {
      // Rounded so that, for example, 99.6 shows as 100; a maximum of zero, which is what no
      // selection gives, shows the none text.
      m_lastMax = Mathf.RoundToInt(MaxValue);
      m_label.text = m_lastMax > 0 ? GuiStringTable.Format(451, IntUtils.ToStringObfuscate(Mathf.RoundToInt(DisplayedValue)), IntUtils.ToStringObfuscate(m_lastMax)) : GuiStringTable.GetText(GuiStrings.GuiNone);
    }
  }
}
