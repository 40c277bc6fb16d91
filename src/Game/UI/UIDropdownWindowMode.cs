/*
 * Gives the attached dropdown a fixed two-entry list of display modes, fullscreen and windowed,
 * each paired with the string-table ID of its label. GetDataForType lets a caller find the list
 * entry for a mode so it can be selected.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    /** Attach this to a UIDropdown widget to popular the fullscreen/window mode list */
    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIDropdownWindowMode : MonoBehaviour
    {
        /// <summary>
        /// One static array is shared by every dropdown, so lookups return the same boxed entries
        /// the menus hold.
        /// </summary>
        private static object[] s_SettingList =
        {
            new UIWindowModegDropdownData(ResolutionController.DisplayModes.Fullscreen, 1817),
            new UIWindowModegDropdownData(ResolutionController.DisplayModes.Windowed, 4611),
        };

        private UIDropdownMenu m_Dropdown;

        private void Awake()
        {
            m_Dropdown = GetComponent<UIDropdownMenu>();

            m_Dropdown.Options = s_SettingList;
        }

        public static object GetDataForType(ResolutionController.DisplayModes setting)
        {
            for (int i = 0; i < s_SettingList.Length; ++i)
            {
                // The cast assumes every entry is a UIWindowModegDropdownData, which holds for the
                // list above.
                if (((UIWindowModegDropdownData) s_SettingList[i]).Setting == setting)
                {
                    return s_SettingList[i];
                }
            }

            // Returns null when the mode has no entry in the list.
            return null;
        }
    }

    public struct UIWindowModegDropdownData
    {
        public ResolutionController.DisplayModes Setting;
        public int StringID;

        public UIWindowModegDropdownData(ResolutionController.DisplayModes setting, int stringID)
        {
            this.Setting = setting;
            this.StringID = stringID;
        }

        public override string ToString()
        {
            return GuiStringTable.GetText(StringID);
        }
    }
}
