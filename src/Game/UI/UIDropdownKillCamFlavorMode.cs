/*
 * Dropdown for whether kill-camera flavour text covers all events, party only, enemies only or
 * nothing. Start selects the saved mode from GameState.Option, and each change is stored through
 * the options manager.
 */
using static Game.GameMode;

namespace Game.UI
{
    using UnityEngine;

    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIDropdownKillCamFlavorMode : MonoBehaviour
    {
        /// <summary>
        /// Start indexes this array by the integer value of the saved KillCamFlavorMode, so entries
        /// must follow that enum's order.
        /// </summary>
        private static object[] s_SettingList = new object[]
        { 
            new UIKillCamFlavorModeData(KillCamFlavorMode.AllEvents, 5135),
            new UIKillCamFlavorModeData(KillCamFlavorMode.PartyOnly, 5136),
            new UIKillCamFlavorModeData(KillCamFlavorMode.EnemiesOnly, 5137),
            new UIKillCamFlavorModeData(KillCamFlavorMode.None, 343),
        };

        UIDropdownMenu m_Dropdown;
        KillCamFlavorMode m_flavorMode;

        void Awake()
        {
            m_Dropdown = GetComponent<UIDropdownMenu>();
            m_Dropdown.OnDropdownOptionChanged += OnDropdownOptionChanged;
            m_Dropdown.Options = s_SettingList;
        }

        void Start()
        {
            m_flavorMode = GameState.Option.KillCamFlavorDisplayMode;
            m_Dropdown.SelectedItem = s_SettingList[(int)m_flavorMode];
        }

        private void OnDropdownOptionChanged(object selection)
        {
            // Unboxes the picked entry and keeps its mode.
            m_flavorMode = ((UIKillCamFlavorModeData)selection).FlavorMode;
            UISingletonHudWindow<UIOptionsManager>.Instance.Options.KillCamFlavorDisplayMode = m_flavorMode;
        }
    }
}
