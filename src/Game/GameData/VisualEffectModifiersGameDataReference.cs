/*
 * Defines a visual effect modifiers data type holding an emission ratio and a box size, and a
 * serializable reference that resolves it by ID. VisualEffectModifiersGameData links its component
 * in AssignComponentLinks and uses the component's Empty when none is attached.
 * VisualEffectModifiersGameDataReference looks up its ID on first use, caches the result, and
 * falls back to the shared Empty data object, so EmissionRatio and BoxSize can always be read
 * through either class.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class VisualEffectModifiersGameData : GameDataObject
    {
        /// <summary>
        /// Turned into the one Guid this type's reference accepts.
        /// </summary>
        public const string DataTypeID = "a61e31b1-91b9-447d-8c68-2752d6e230fc";
        public const string BundleName = "items";
        public VisualEffectModifiersGameData() { }
        private static VisualEffectModifiersGameData s_empty = null;
        public VisualEffectModifiersComponent VisualEffectModifiersComponent {get; private set;}
        /// <summary>
        /// Creates the fallback once, on first read, and runs InitEmptyGameDataObject on it before
        /// it is returned.
        /// </summary>
        public static VisualEffectModifiersGameData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new VisualEffectModifiersGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// Both values come from the linked component and are returned as stored; this class does
        /// not scale or check them.
        /// </summary>
        public float  EmissionRatio { get { return VisualEffectModifiersComponent.EmissionRatio; } }
        public Vector3  BoxSize { get { return VisualEffectModifiersComponent.BoxSize; } }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // Base links come first; when no VisualEffectModifiersComponent is attached, the
            // component's Empty is used in its place.
            VisualEffectModifiersComponent = GetComponent(typeof(VisualEffectModifiersComponent)) as VisualEffectModifiersComponent;
            if( VisualEffectModifiersComponent == null )
            {
                VisualEffectModifiersComponent = GameData.VisualEffectModifiersComponent.Empty;
            }
        }
    }

    [Serializable]
    public class VisualEffectModifiersGameDataReference : GameDataReference
    {
        private VisualEffectModifiersGameData m_data;
        /// <summary>
        /// Built once for the class; GetDataTypes returns this same array each time.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( VisualEffectModifiersGameData.DataTypeID ),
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
        /// The first read with m_data null calls AssignReference; later reads return the cached
        /// object without another lookup.
        /// </summary>
        public VisualEffectModifiersGameData Data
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

            // Null here covers both a missing ID and an ID whose object is not
            // VisualEffectModifiersGameData.
            m_data = ResourceManager.GetGameDataObject( ID ) as VisualEffectModifiersGameData;
            if( m_data == null )
            {
                m_data = VisualEffectModifiersGameData.Empty;
                // The ID is reset only while the application is playing, so during play later
                // resolutions look up Guid.Empty.
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Same lazy pattern as Data, returning the linked component of the resolved object.
        /// </summary>
        public VisualEffectModifiersComponent VisualEffectModifiersComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.VisualEffectModifiersComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.VisualEffectModifiersComponent;
                }
            }
        }
        /// <summary>
        /// Reading either value can trigger the lookup through the getter above.
        /// </summary>
        public float EmissionRatio { get { return VisualEffectModifiersComponent.EmissionRatio; } }
        public Vector3 BoxSize { get { return VisualEffectModifiersComponent.BoxSize; } }
    }
}
