using System;
using OEIFormats.FlowCharts;
using OEICommon;
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Utilities;
using Game.GameData;
using JetBrains.Annotations;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Game data defining a creature's "rig type"
    /// </summary>
    public class CreatureRigTypeGameData : GameDataObject
    {
        public const string DataTypeID = "b983e1ee-b6de-4917-b6e6-a627189b9507";
        public const string BundleName = "characters";

        private static CreatureRigTypeGameData s_empty;

        /// <summary>
        /// Constructor for base data objects. This handles setting up the components, and the
        /// ID for this object.
        /// </summary>
        public CreatureRigTypeGameData ()
        {
        }

        /// <summary>
        /// Create empty game data objects (place holders / et cetera) like this to handle any
        /// situations where there are references that haven't been setup. This way we never
        /// get any null references.
        /// </summary>
        public static CreatureRigTypeGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CreatureRigTypeGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CreatureRigTypeComponent CreatureRigTypeComponent
        {
            get;
            private set;
        }

        //-----------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CreatureRigTypeComponent = GetComponent(typeof(CreatureRigTypeComponent)) as CreatureRigTypeComponent;

            if (this.CreatureRigTypeComponent == null)
            {
                this.CreatureRigTypeComponent = CreatureRigTypeComponent.Empty;
            }
        }
    }

    /// <summary>
    /// Reference to a Creature Rig Type Game Data object
    /// </summary>
    [Serializable]
    public class CreatureRigTypeGameDataReference : GameDataReference
    {

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CreatureRigTypeGameData.DataTypeID) };
        private CreatureRigTypeGameData m_data;

        /// <summary>
        /// Constructor
        /// </summary>
        public CreatureRigTypeGameDataReference()
            : base()
        {
        }

        /// <summary>
        /// Returns the type id for the data type referenced by this object.
        /// </summary>
        /// <returns></returns>
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        /// <summary>
        /// Retrieves and assigns the reference to the referenced data object. If
        /// no data object can be found, an empty instance will be shown instead.
        /// </summary>
        public CreatureRigTypeGameData Data
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data;
                }
            }
        }

        /// <summary>
        /// This is called to link this reference to the referenced data object.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            this.m_data = ResourceManager.GetGameDataObject(this.ID) as CreatureRigTypeGameData;
            if (this.m_data == null)
            {
                this.m_data = CreatureRigTypeGameData.Empty;
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CreatureRigTypeComponent CreatureRigTypeComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.CreatureRigTypeComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.CreatureRigTypeComponent;
                }
            }
        }
    }

}
