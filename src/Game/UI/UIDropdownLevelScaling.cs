/*
 * Dropdown that lists the level-scaling choices: none, critical path only, or all. OnyxAwake fills
 * the menu, and every time the component is enabled the menu is turned off while any enabled god
 * challenge matches LevelScalingOnlyUpPredicate.
 */
using Game.GameData;

namespace Game.UI
{
    using Onyx;
    using UnityEngine;

    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIDropdownLevelScaling : OnyxBehavior
    {
        private static object[] s_settingList = new object[]
        { 
            new UILevelScalingDropdownData(LevelScalingOption.None, 343),
            new UILevelScalingDropdownData(LevelScalingOption.CritPath, 3499),
            new UILevelScalingDropdownData(LevelScalingOption.All, 1319),
        };

        UIDropdownMenu m_dropdown;

        // Public static helper

        public static object GetDataForType( LevelScalingOption setting )
        {
            // Linear search; returns the boxed entry stored in the list itself, or null when no
            // entry has that setting.
            for (int i = 0; i < s_settingList.Length; ++i)
            {
                if (((UILevelScalingDropdownData)s_settingList[i]).Setting == setting)
                {
                    return s_settingList[i];
                }
            }

            return null;
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_dropdown = GetComponent<UIDropdownMenu>();
            m_dropdown.Options = s_settingList;
        }

        protected override void OnyxEnable()
        {
            // Checked on every enable, so the menu is re-evaluated each time it is shown.
            base.OnyxEnable();
            // disable this dropdown if our god mode forces it to only scale up!
            m_dropdown.enabled = !GodChallengeGameData.AnyEnabledChallenge( GodChallengeGameData.LevelScalingOnlyUpPredicate );
        }
    }
}
