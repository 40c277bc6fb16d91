using System;
using OEIFormats.FlowCharts;
using OEICommon;
using Newtonsoft.Json;
using UnityEngine;
using System.Text;
using Newtonsoft.Json.Utilities;
using Game.GameData;
using JetBrains.Annotations;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Game data container for coordinated positioning abilities.
    /// </summary>
    public class CoordinatedPositioningAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "5532e790-a4a9-4e0e-91f2-d1a0c96dbfae";
        public const string BundleName = "abilities";

        private static CoordinatedPositioningAbilityGameData s_empty;

        /// <summary>
        /// Constructor for base data objects. This handles setting up the components, and the
        /// ID for this object.
        /// </summary>
        public CoordinatedPositioningAbilityGameData ()
        {
        }

        /// <summary>
        /// Create empty game data objects (place holders / et cetera) like this to handle any
        /// situations where there are references that haven't been setup. This way we never
        /// get any null references.
        /// </summary>
        public static CoordinatedPositioningAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CoordinatedPositioningAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CoordinatedPositioningAbilityComponent CoordinatedPositioningAbilityComponent
        {
            get;
            private set;
        }

        public bool TeleportToAbductionWaypoint
        {
            get { return CoordinatedPositioningAbilityComponent.TeleportToAbductionWaypoint; }
        }

        public bool UnlimitedAbductionRange
        {
            get { return CoordinatedPositioningAbilityComponent.UnlimitedAbductionRange; }
        }

        //-----------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CoordinatedPositioningAbilityComponent = GetComponent(typeof(CoordinatedPositioningAbilityComponent)) as CoordinatedPositioningAbilityComponent;

            if (this.CoordinatedPositioningAbilityComponent == null)
            {
                this.CoordinatedPositioningAbilityComponent = CoordinatedPositioningAbilityComponent.Empty;
            }
        }

        public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            //Add the parent full description
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);
            StatBlockUtils.AddStringEffect(this.GetAbilityTarget().GetText(), new StringEffect(IDisplayNameUtilities.GetName(this), Attack), stringEffects);
        }
    }

    /// <summary>
    /// Reference to a Coordinated Positioning Ability Game Data object
    /// </summary>
    [Serializable]
    public class CoordinatedPositioningAbilityGameDataReference : GameDataReference
    {

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CoordinatedPositioningAbilityGameData.DataTypeID) };
        private CoordinatedPositioningAbilityGameData m_data;

        /// <summary>
        /// Constructor
        /// </summary>
        public CoordinatedPositioningAbilityGameDataReference()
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
        public CoordinatedPositioningAbilityGameData Data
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
        /// Makes this type of reference convertible to the Data object directly.
        /// </summary>
        public static implicit operator CoordinatedPositioningAbilityGameData(CoordinatedPositioningAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// This is called to link this reference to the referenced data object.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            this.m_data = ResourceManager.GetGameDataObject(this.ID) as CoordinatedPositioningAbilityGameData;
            if (this.m_data == null)
            {
                this.m_data = CoordinatedPositioningAbilityGameData.Empty;
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.GenericAbilityComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.GenericAbilityComponent;
                }
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CoordinatedPositioningAbilityComponent CoordinatedPositioningAbilityComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.CoordinatedPositioningAbilityComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.CoordinatedPositioningAbilityComponent;
                }
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.ProgressionUnlockableComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.ProgressionUnlockableComponent;
                }
            }
        }

        public bool TeleportToAbductionWaypoint
        {
            get { return CoordinatedPositioningAbilityComponent.TeleportToAbductionWaypoint; }
        }

        public bool UnlimitedAbductionRange
        {
            get { return CoordinatedPositioningAbilityComponent.UnlimitedAbductionRange; }
        }
    }

}
