/*
 * Defines a visual state name data type whose one field is a conditional expression for
 * initialization, and a serializable reference that resolves it by ID. The data object links its
 * VisualStateNameComponent in AssignComponentLinks and uses the component's Empty when none is
 * attached. The reference resolves its ID on first use, caches the result, and falls back to the
 * shared Empty data object, so InitializeConditions can be read through either class without a
 * null check.
 */
using System;
using Onyx;
using UnityEngine;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class VisualStateNameGameData : GameDataObject
    {
        /// <summary>
        /// Converted to a Guid by the reference class to form the one type it accepts.
        /// </summary>
        public const string DataTypeID = "1aed5ac4-a519-4081-b27c-4c97f1d18c30";
        public const string BundleName = "characters";
        public VisualStateNameGameData() { }
        private static VisualStateNameGameData s_empty = null;
        public VisualStateNameComponent VisualStateNameComponent {get; private set;}
        /// <summary>
        /// Creates and initializes the fallback on the first read only; each failed lookup then
        /// shares it.
        /// </summary>
        public static VisualStateNameGameData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new VisualStateNameGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// Returns the component's expression as stored; it is not evaluated here.
        /// </summary>
        public ConditionalExpression  InitializeConditions { get { return VisualStateNameComponent.InitializeConditions; } }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // Runs after the base links; a missing VisualStateNameComponent is replaced with that
            // component type's Empty.
            VisualStateNameComponent = GetComponent(typeof(VisualStateNameComponent)) as VisualStateNameComponent;
            if( VisualStateNameComponent == null )
            {
                VisualStateNameComponent = GameData.VisualStateNameComponent.Empty;
            }
        }
    }

    [Serializable]
    public class VisualStateNameGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null only before the first AssignReference call.
        /// </summary>
        private VisualStateNameGameData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( VisualStateNameGameData.DataTypeID ),
        };
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        /// <summary>
        /// The first read with m_data null triggers the lookup; later reads return the cached
        /// object.
        /// </summary>
        public VisualStateNameGameData Data
        {
            get
            {
                if( m_data != null )
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // Both a missing ID and an ID naming another data type leave null here.
            m_data = ResourceManager.GetGameDataObject( ID ) as VisualStateNameGameData;
            if( m_data == null )
            {
                m_data = VisualStateNameGameData.Empty;
                // Only during play is the unresolved ID replaced with Guid.Empty.
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        public VisualStateNameComponent VisualStateNameComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.VisualStateNameComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.VisualStateNameComponent;
                }
            }
        }
        /// <summary>
        /// Reads through the component getter, so it can trigger the first lookup.
        /// </summary>
        public ConditionalExpression InitializeConditions { get { return VisualStateNameComponent.InitializeConditions; } }
    }
}
