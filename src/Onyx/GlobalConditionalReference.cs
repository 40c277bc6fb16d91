using System;
using UnityEngine;
using OEIFormats.FlowCharts;
using OEIFormats.GlobalScripts;
using Onyx;


namespace Onyx
{
    //This reference is designed for use in the Unity Inspector to conveniently pull the GUIDs
    //assigned to Global Conditional Expressions from Gamebryo Style and use them in game.
    [Serializable]
    public class GlobalConditionalReference : DataReference
    {
        private GlobalExpressionData m_data = null;
        public GlobalExpressionData Data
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
            return DataObjectType.GlobalExpression;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = Game.ResourceManager.GlobalScriptDataManager.GetGlobalExpressionData(ID);
        }

        public override string ToString()
        {
            if (null != m_data)
                return m_data.ToString();
            return "(Not Set)";
        }
    }

}
