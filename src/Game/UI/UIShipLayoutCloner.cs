/*
 * Builds the equipment layout for the selected ship under this object by cloning template layouts
 * from the ship management window. The clones are rebuilt only when the ship type changes. The old
 * clones are destroyed, and each template matching the type or marked ShipType.None is
 * instantiated. SetUpClone then strips or extends grid slots according to the crew and upgrade
 * flags, and subclasses can override it.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.GameData;
namespace Game.UI
{
  /// <summary>
  /// Clones in the ship equipment layout for the selected ship as a child.
  /// </summary>
  [ClassTooltip("Clones in the ship equipment layout for the selected ship as a child.")]
  public class UIShipLayoutCloner : UIParentSelectorListener<ShipConfiguration>
  {
    private UIShipEquipmentLayout[] m_layouts = null;
    /// <summary>
    /// Starts at None, so a first selection of null returns early without cloning.
    /// </summary>
    private ShipType m_currentShipType = ShipType.None;

    [SerializeField]
    private GameObject m_additionalCrewWidgets = null;
    [SerializeField]
    private bool m_includeUpgrades = true;
    [SerializeField]
    private bool m_includeCrew = true;

    private List<GameObject> m_currentClones = new List<GameObject>();

    protected override void NotifySelectionChanged(ShipConfiguration selection)
    {
      base.NotifySelectionChanged(selection);
      ShipType shipType = selection == null ? ShipType.None : selection.ShipData.ShipType;
      if(shipType == m_currentShipType)
      {
        return;
      }
      m_currentShipType = shipType;
      if(m_layouts == null)
      {
        // Templates are gathered once, inactive ones included, which is why each clone is
        // activated after it is created.
        m_layouts = UISingletonHudWindow<UIShipManagementManager>.Instance.GetComponentsInChildren<UIShipEquipmentLayout>(true);
      }
      foreach(GameObject clone in m_currentClones)
      {
        ResourceManager.DestroyGameObject(clone);
      }
      m_currentClones.Clear();
      for (int i = 0; i < m_layouts.Length; i++)
      {
        // Layouts typed None are cloned for every ship type.
        if (m_layouts[i].ShipType == shipType || m_layouts[i].ShipType == GameData.ShipType.None)
        {
          GameObject clone = Instantiate<GameObject>(m_layouts[i].gameObject, this.transform);
          clone.SetActive(true);
          // Scale and position are reset so the clone sits at this object's origin.
          clone.transform.localScale = UnityEngine.Vector3.one;
          clone.transform.localPosition = UnityEngine.Vector3.zero;
          m_currentClones.Add(clone);
        }
      }

      SetUpClone();
    }

    protected virtual void SetUpClone()
    {
      // Scans every child of this object, inactive ones included.
      UIInventoryGridItem[] gridItems = this.GetComponentsInChildren<UIInventoryGridItem>(true);
      for(int i = 0; i < gridItems.Length; i++)
      {
        // Crew slots are removed when crew is excluded; otherwise they get the extra crew widgets,
        // centred on the slot.
        if(gridItems[i].ShipCrewSlot != ShipCrewJobType.None)
        {
          if(!m_includeCrew)
          {
            ResourceManager.DestroyGameObject(gridItems[i].gameObject);
            continue;
          }
          else if(m_additionalCrewWidgets != null)
          {
            GameObject addWidgets = Instantiate(m_additionalCrewWidgets, gridItems[i].transform);
            addWidgets.transform.localPosition = Vector3.zero;
            addWidgets.transform.localScale = Vector3.one;
          }
        }
        // Upgrade slots are removed when upgrades are excluded.
        if(gridItems[i].ShipUpgradeSlot != ShipUpgradeSlotType.None && !m_includeUpgrades)
        {
          ResourceManager.DestroyGameObject(gridItems[i].gameObject);
        }
      }
    }
  }
}
