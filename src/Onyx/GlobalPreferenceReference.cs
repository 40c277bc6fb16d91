using System;
using UnityEngine;
using OEIFormats.FlowCharts;
using OEIFormats.GlobalScripts;
using Onyx;


namespace Onyx
{
    //This reference is designed for use in the Unity Inspector to conveniently pull the GUIDs
    //assigned to Global Preferences from Gamebryo Style and use them in game.
    [Serializable]
    public class GlobalPreferenceReference : DataReference
    {
        private GlobalPreferenceData m_data = null;
        public GlobalPreferenceData Data
        {
            get
            {
                if (null != m_data)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override DataObjectType GetDataType()
        {
            return DataObjectType.GlobalPreference;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = Game.ResourceManager.GlobalScriptDataManager.GetGlobalPreference(ID);
        }

        public override string ToString()
        {
            if (null != m_data)
                return m_data.ToString();
            return "(Not Set)";
        }
    } // class GlobalPreferenceReference
} // namespace Onyx
