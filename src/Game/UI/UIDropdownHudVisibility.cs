/*
 * Lets the player pick whether one HUD group is always shown, shown only while paused or never
 * shown, under one display condition. Awake fills the dropdown and subscribes to its changes,
 * Start selects the stored choice from GameState.Option, and each change is written back through
 * the options manager.
 */
using System;
using static Game.GameMode;

namespace Game.UI
{
    using UnityEngine;

    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIDropdownHudVisibility : MonoBehaviour
    {
        /// <summary>
        /// Start indexes this array by the integer value of a HudDisplayType, so the entries must
        /// stay in that enum's order.
        /// </summary>
        private static object[] s_SettingList = new object[]
        { 
            new UIHudVisibilityData(HudDisplayType.AlwaysShow, 5114),
            new UIHudVisibilityData(HudDisplayType.PauseOnly, 5147),
            new UIHudVisibilityData(HudDisplayType.NeverShow, 5116),
        };

        public struct UIHudVisibilityData
        {
            public HudDisplayType Type;
            public int StringID;

            public UIHudVisibilityData(HudDisplayType type, int stringID)
            {
                this.Type = type; 
                this.StringID = stringID;
            }
            public override string ToString()
            {
                // The shown label is looked up in the GUI string table by its id.
                return GuiStringTable.GetText(this.StringID);
            }
        }

        public HudGroupType Group;
        public HudDisplayCondition Condition;

        UIDropdownMenu m_Dropdown;
        HudDisplayType m_Type;

        void Awake()
        {
            this.m_Dropdown = base.GetComponent<UIDropdownMenu>();
            this.m_Dropdown.OnDropdownOptionChanged += new Action<object>(this.OnDropdownOptionChanged);
            this.m_Dropdown.Options = s_SettingList;
        }

        void Start()
        {
            // The current value is read from GameState.Option for this object's Group and
            // Condition pair.
            this.m_Type = GameState.Option.GetHudDisplayType(this.Group, this.Condition);
            this.m_Dropdown.SelectedItem = s_SettingList[(int)this.m_Type];
        }

        private void OnDropdownOptionChanged(object selection)
        {
            // The selection arrives as a boxed UIHudVisibilityData; any other type makes this cast
            // throw.
            this.m_Type = ((UIHudVisibilityData)selection).Type;
            UISingletonHudWindow<UIOptionsManager>.Instance.Options.SetHudDisplayType( Group, Condition, m_Type);
        }
    }
}
