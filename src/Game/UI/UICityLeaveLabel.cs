/*
 * Sets the attached DatabaseStringLabel to one of two GUI strings based on the selected city's
 * type: one for CityType.City and another for every other type. The label component is cached on
 * awake, so selection changes must not reach this component before OnyxAwake.
 */
namespace Game.UI
{
    using UnityEngine;
    using TMPro;
    using Game.GameData;

    [RequireComponent(typeof(DatabaseStringLabel))]
    public class UICityLeaveLabel : UIParentSelectorListener<CityGameData>
    {
        private DatabaseStringLabel m_text;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_text = GetComponent<DatabaseStringLabel>();
        }

        protected override void NotifySelectionChanged(CityGameData selection)
        {
            base.NotifySelectionChanged(selection);

            switch (selection.Type)
            {
                case CityType.City:
                {
                    m_text.SetString(StringTableType.Gui, 4456, Gender.Neuter);
                    break;
                }
                default:
                {
                    m_text.SetString(StringTableType.Gui, 4457, Gender.Neuter);
                    break;
                }
            }
        }
    }
}
