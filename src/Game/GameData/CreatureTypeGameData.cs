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
    /// Game data defining creature-specific game rules
    /// </summary>
    public class CreatureTypeGameData : GameDataObject
    {
        public const string DataTypeID = "23fc56cf-7e96-4d6d-b666-678ea154eb96";
        public const string BundleName = "characters";

        private static CreatureTypeGameData s_empty;

        /// <summary>
        /// Constructor for base data objects. This handles setting up the components, and the
        /// ID for this object.
        /// </summary>
        public CreatureTypeGameData ()
        {
        }

        /// <summary>
        /// Create empty game data objects (place holders / et cetera) like this to handle any
        /// situations where there are references that haven't been setup. This way we never
        /// get any null references.
        /// </summary>
        public static CreatureTypeGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CreatureTypeGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CreatureTypeComponent CreatureTypeComponent
        {
            get;
            private set;
        }

        public int DisplayName
        {
            get { return CreatureTypeComponent.DisplayName; }
        }

        /// <summary>
        /// Return the string key for this object's display name as the default text.
        /// </summary>
        public string GetDisplayName()
        {
            return CreatureTypeComponent.GetDisplayName();
        }

        /// <summary>
        /// Returns the key for this object's display name as gendered text.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return CreatureTypeComponent.GetDisplayName(gender);
        }

        public BaseStatsGameData BaseStats
        {
            get { return CreatureTypeComponent.BaseStats; }
        }

        public Guid BaseStatsID
        {
            get { return CreatureTypeComponent.BaseStatsID; }
        }

        public GibGameData GibData
        {
            get { return CreatureTypeComponent.GibData; }
        }

        public Guid GibDataID
        {
            get { return CreatureTypeComponent.GibDataID; }
        }

        public BloodGameData BloodData
        {
            get { return CreatureTypeComponent.BloodData; }
        }

        public Guid BloodDataID
        {
            get { return CreatureTypeComponent.BloodDataID; }
        }

        public AnimationAudioEventListGameData AnimationAudioEventList
        {
            get { return CreatureTypeComponent.AnimationAudioEventList; }
        }

        public Guid AnimationAudioEventListID
        {
            get { return CreatureTypeComponent.AnimationAudioEventListID; }
        }

        public CreatureRigTypeGameData RigType
        {
            get { return CreatureTypeComponent.RigType; }
        }

        public Guid RigTypeID
        {
            get { return CreatureTypeComponent.RigTypeID; }
        }

        public bool CanBePickpocketed
        {
            get { return CreatureTypeComponent.CanBePickpocketed; }
        }

        //-----------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CreatureTypeComponent = GetComponent(typeof(CreatureTypeComponent)) as CreatureTypeComponent;

            if (this.CreatureTypeComponent == null)
            {
                this.CreatureTypeComponent = CreatureTypeComponent.Empty;
            }
        }
    }

    /// <summary>
    /// Reference to a Creature Type Game Data object
    /// </summary>
    [Serializable]
    public class CreatureTypeGameDataReference : GameDataReference
    {

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CreatureTypeGameData.DataTypeID) };
        private CreatureTypeGameData m_data;

        /// <summary>
        /// Constructor
        /// </summary>
        public CreatureTypeGameDataReference()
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
        public CreatureTypeGameData Data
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
            this.m_data = ResourceManager.GetGameDataObject(this.ID) as CreatureTypeGameData;
            if (this.m_data == null)
            {
                this.m_data = CreatureTypeGameData.Empty;
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CreatureTypeComponent CreatureTypeComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.CreatureTypeComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.CreatureTypeComponent;
                }
            }
        }

        public int DisplayName
        {
            get { return CreatureTypeComponent.DisplayName; }
        }

        /// <summary>
        /// Return the string key for this object's display name as the default text.
        /// </summary>
        public string GetDisplayName()
        {
            return this.CreatureTypeComponent.GetDisplayName();
        }

        /// <summary>
        /// Returns the key for this object's display name as gendered text.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return this.CreatureTypeComponent.GetDisplayName(gender);
        }

        public BaseStatsGameData BaseStats
        {
            get { return CreatureTypeComponent.BaseStats; }
        }

        public Guid BaseStatsID
        {
            get { return CreatureTypeComponent.BaseStatsID; }
        }

        public GibGameData GibData
        {
            get { return CreatureTypeComponent.GibData; }
        }

        public Guid GibDataID
        {
            get { return CreatureTypeComponent.GibDataID; }
        }

        public BloodGameData BloodData
        {
            get { return CreatureTypeComponent.BloodData; }
        }

        public Guid BloodDataID
        {
            get { return CreatureTypeComponent.BloodDataID; }
        }

        public AnimationAudioEventListGameData AnimationAudioEventList
        {
            get { return CreatureTypeComponent.AnimationAudioEventList; }
        }

        public Guid AnimationAudioEventListID
        {
            get { return CreatureTypeComponent.AnimationAudioEventListID; }
        }

        public CreatureRigTypeGameData RigType
        {
            get { return CreatureTypeComponent.RigType; }
        }

        public Guid RigTypeID
        {
            get { return CreatureTypeComponent.RigTypeID; }
        }

        public bool CanBePickpocketed
        {
            get { return CreatureTypeComponent.CanBePickpocketed; }
        }
    }

}
