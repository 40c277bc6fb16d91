using System;
using OEIFormats.FlowCharts;
using OEICommon;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Utilities;
using Game.GameData;
using JetBrains.Annotations;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Game data defining a Custom AI Ability Package.
    /// </summary>
    public class CustomAIAbilityPackageGameData : GameDataObject
    {
        public const string DataTypeID = "ef3a45a9-1dbe-4c75-8dc0-1f96e08cc08d";
        public const string BundleName = "ai";

        private static CustomAIAbilityPackageGameData s_empty;

        /// <summary>
        /// Constructor for base data objects. This handles setting up the components, and the
        /// ID for this object.
        /// </summary>
        public CustomAIAbilityPackageGameData ()
        {
        }

        /// <summary>
        /// Create empty game data objects (place holders / et cetera) like this to handle any
        /// situations where there are references that haven't been setup. This way we never
        /// get any null references.
        /// </summary>
        public static CustomAIAbilityPackageGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIAbilityPackageGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CustomAIAbilityPackageComponent CustomAIAbilityPackageComponent
        {
            get;
            private set;
        }

        /// <summary>
        /// The Ability Game Data this ability package defines custom AI for.
        /// </summary>
        public List<GenericAbilityGameData> Abilities
        {
            get { return CustomAIAbilityPackageComponent.Abilities; }
        }

        public GenericAbilityGameData BaseAbilityReference
        {
            get { return CustomAIAbilityPackageComponent.BaseAbilityReference; }
        }

        public Guid BaseAbilityReferenceID
        {
            get { return CustomAIAbilityPackageComponent.BaseAbilityReferenceID; }
        }

        //-----------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CustomAIAbilityPackageComponent = GetComponent(typeof(CustomAIAbilityPackageComponent)) as CustomAIAbilityPackageComponent;

            if (this.CustomAIAbilityPackageComponent == null)
            {
                this.CustomAIAbilityPackageComponent = CustomAIAbilityPackageComponent.Empty;
            }
        }
    }

    /// <summary>
    /// Reference to a Custom AI Ability Package Game Data object
    /// </summary>
    [Serializable]
    public class CustomAIAbilityPackageGameDataReference : GameDataReference
    {

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CustomAIAbilityPackageGameData.DataTypeID) };
        private CustomAIAbilityPackageGameData m_data;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomAIAbilityPackageGameDataReference()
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
        public CustomAIAbilityPackageGameData Data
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
            this.m_data = ResourceManager.GetGameDataObject(this.ID) as CustomAIAbilityPackageGameData;
            if (this.m_data == null)
            {
                this.m_data = CustomAIAbilityPackageGameData.Empty;
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CustomAIAbilityPackageComponent CustomAIAbilityPackageComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.CustomAIAbilityPackageComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.CustomAIAbilityPackageComponent;
                }
            }
        }

        /// <summary>
        /// The Ability Game Data this ability package defines custom AI for.
        /// </summary>
        public List<GenericAbilityGameData> Abilities
        {
            get { return CustomAIAbilityPackageComponent.Abilities; }
        }

        public GenericAbilityGameData BaseAbilityReference
        {
            get { return CustomAIAbilityPackageComponent.BaseAbilityReference; }
        }

        public Guid BaseAbilityReferenceID
        {
            get { return CustomAIAbilityPackageComponent.BaseAbilityReferenceID; }
        }
    }

}
