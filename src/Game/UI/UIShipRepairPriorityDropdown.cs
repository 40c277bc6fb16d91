/*
 * Drop-down for the player ship's repair priority. Its options are the three entries of
 * s_SettingList, labelled by their ToString text, and choosing one passes its Setting to
 * ShipManager. Each time the object is enabled, the shown option is reset from the current
 * priority.
 */
using UnityEngine;
using Game.GameData;
using Onyx;
namespace Game.UI
{
  [RequireComponent(typeof(UIDropdownMenu))]
  public class UIShipRepairPriorityDropdown : OnyxBehavior
  {
    private UIDropdownMenu m_Dropdown = null;

    public struct UIShipRepairPriorityDropdownData
    {
      public ShipRepairPriorityType Setting;
      public int StringID;

      public UIShipRepairPriorityDropdownData(ShipRepairPriorityType setting, int stringID)
      {
        Setting = setting;
        StringID = stringID;
      }

      public override string ToString()
      {
        return GuiStringTable.GetText(StringID);
      }
    }

    /// <summary>
    /// The entries must follow the enum's numeric order, because OnyxEnable indexes this array by
    /// casting the current priority to int.
    /// </summary>
    static private object[] s_SettingList = new object[]
    {
      new UIShipRepairPriorityDropdownData(ShipRepairPriorityType.None,   3289),
      new UIShipRepairPriorityDropdownData(ShipRepairPriorityType.Hull,   3288),
      new UIShipRepairPriorityDropdownData(ShipRepairPriorityType.Sail,   3287),
    };

    protected override void OnyxAwake()
    {
      base.OnyxAwake();
      m_Dropdown = GetComponent<UIDropdownMenu>();
      m_Dropdown.OnDropdownOptionChanged += OnDropdownOptionChanged;

      m_Dropdown.Options = s_SettingList;
    }

    protected override void OnyxEnable()
    {
      base.OnyxEnable();
      m_Dropdown.SelectedItem = s_SettingList[(int)ShipManager.Instance.PlayerShipRepairPriority];
    }

    private void OnDropdownOptionChanged(object selection)
    {
      // Options hold the boxed structs from s_SettingList, so the selection is cast back to that
      // struct to read its Setting.
      ShipRepairPriorityType newSetting = ((UIShipRepairPriorityDropdownData)selection).Setting;
      ShipManager.Instance.SetPlayerShipRepairPriority(newSetting);
    }
  }
}
