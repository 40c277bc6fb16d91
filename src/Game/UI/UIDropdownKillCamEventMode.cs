/*
 * One dropdown per kill-camera event, chosen by CamEvent, lets the player set how often that event
 * triggers the kill camera. Awake installs either the three-entry list or, for gibbed enemies, the
 * two-entry list, and subscribes to changes. Start reads the saved frequency for the chosen event
 * from GameState.Option and selects the matching entry. When the player picks an entry, the switch
 * in OnDropdownOptionChanged writes the new frequency into the option that belongs to the same
 * event on the options manager. Reads and writes must name the same option, or the dropdown would
 * show one value and save another.
 */
using Game.GameData;
using static Game.GameMode;

namespace Game.UI
{
    using UnityEngine;

    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIDropdownKillCamEventMode : MonoBehaviour
    {
        /// <summary>
        /// Set per instance to choose which saved frequency this dropdown reads and writes.
        /// </summary>
        public enum KillCamEvent
        {
            EnemyKilled = 0,
            EnemyGibbed,
            FriendlyKnockedDown,
            FriendlyKilled
        }

        private static object[] s_SettingList = new object[]
        { 
            new UIKillCamEventModeData(KillCamFrequency.Always, 5114),
            new UIKillCamEventModeData(KillCamFrequency.LastOnly, 5115),
            new UIKillCamEventModeData(KillCamFrequency.Never, 5116),
        };

        /// <summary>
        /// Gibbed enemies offer only Always and Never.
        /// </summary>
        private static object[] s_SmallSettingList = new object[]
        { 
            new UIKillCamEventModeData(KillCamFrequency.Always, 5114),
            new UIKillCamEventModeData(KillCamFrequency.Never, 5116),
        };

        public KillCamEvent CamEvent;

        UIDropdownMenu m_Dropdown;
        KillCamFrequency m_frequency;

        void Awake()
        {
            m_Dropdown = GetComponent<UIDropdownMenu>();
            m_Dropdown.OnDropdownOptionChanged += OnDropdownOptionChanged;
            m_Dropdown.Options = s_SettingList;
            // For gibbed enemies the full list assigned just above is replaced.
            if (CamEvent == KillCamEvent.EnemyGibbed)
            {
                m_Dropdown.Options = s_SmallSettingList;
            }
        }

        void Start()
        {
            switch (CamEvent)
            {
                case KillCamEvent.EnemyGibbed:
                    m_frequency = GameState.Option.KillCamEnemyGibbedFrequency;
                    break;
                case KillCamEvent.EnemyKilled:
                    m_frequency = GameState.Option.KillCamEnemyKilledFrequency;
                    break;
                case KillCamEvent.FriendlyKilled:
                    m_frequency = GameState.Option.KillCamFriendlyKilledFrequency;
                    break;
                case KillCamEvent.FriendlyKnockedDown:
                    m_frequency = GameState.Option.KillCamFriendlyKnockedOutFrequency;
                    break;
                // An unmatched event leaves m_frequency unchanged, which is the enum's default
                // value on a first Start.
                default:
                    break;
            }

            // The entry is chosen by the frequency's integer value, so s_SettingList must follow
            // the KillCamFrequency order.
            m_Dropdown.SelectedItem = s_SettingList[(int)m_frequency];
        }

        private void OnDropdownOptionChanged( object selection )
        {
            // Unboxes the chosen entry; a selection of any other type throws here.
            m_frequency = ((UIKillCamEventModeData)selection).Frequency;
            switch (CamEvent)
            {
                case KillCamEvent.EnemyGibbed:
                    UISingletonHudWindow<UIOptionsManager>.Instance.Options.KillCamEnemyGibbedFrequency = m_frequency;
                    break;
                case KillCamEvent.EnemyKilled:
                    UISingletonHudWindow<UIOptionsManager>.Instance.Options.KillCamEnemyKilledFrequency = m_frequency;
                    break;
                case KillCamEvent.FriendlyKilled:
                    UISingletonHudWindow<UIOptionsManager>.Instance.Options.KillCamFriendlyKilledFrequency = m_frequency;
                    break;
                case KillCamEvent.FriendlyKnockedDown:
                    UISingletonHudWindow<UIOptionsManager>.Instance.Options.KillCamFriendlyKnockedOutFrequency = m_frequency;
                    break;
                default:
                    break;
            }
        }
    }
}
