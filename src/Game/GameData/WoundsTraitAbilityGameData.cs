/*
 * Exposes the wound settings of an ability by forwarding them to a WoundsTraitAbilityCompoent: the
 * damage conversion percentages, the maximum wound count and the threshold. AssignComponentLinks
 * attaches that component, with the Empty component used when none is found.
 * WoundsTraitAbilityGameDataReference resolves an ID to such an ability on first use and caches
 * it. It converts implicitly to the data object and forwards the components and wound values
 * through the cached data.
 */
using System;

namespace Game.GameData
{
    public class WoundsTraitAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "d614f5a0-111d-4a25-b346-df1be93779fe";
        public const string BundleName = "abilities";

        /// <summary>
        /// Created lazily on first access to Empty and shared by all callers that fall back to it.
        /// </summary>
        private static WoundsTraitAbilityGameData s_empty = null;

        public WoundsTraitAbilityGameData() :
            base()
        {
        }

        public static WoundsTraitAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WoundsTraitAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public WoundsTraitAbilityCompoent WoundsTraitAbilityCompoent
        {
            get;
            private set;
        }
        
        public int WoundDamageConversionPercent
        {
            get
            {
                // These getters dereference the component, so AssignComponentLinks must run before
                // them.
                return this.WoundsTraitAbilityCompoent.WoundDamageConversionPercent;
            }
        }
        
        public int OutgoingWoundDamageConversionPercent
        {
            get
            {
                return this.WoundsTraitAbilityCompoent.OutgoingWoundDamageConversionPercent;
            }
        }
        
        public int WoundNumberMax
        {
            get
            {
                return this.WoundsTraitAbilityCompoent.WoundNumberMax;
            }
        }
        
        public int WoundThreshold
        {
            get
            {
                return this.WoundsTraitAbilityCompoent.WoundThreshold;
            }
        }

        public override void AssignComponentLinks()
        {
            // The base implementation runs before the wound component is looked up.
            base.AssignComponentLinks();
            // An as-cast on GetComponent's result turns a missing or mismatched component into
            // null, which the next check replaces with Empty.
            this.WoundsTraitAbilityCompoent = (this.GetComponent(typeof(Game.GameData.WoundsTraitAbilityCompoent))) as Game.GameData.WoundsTraitAbilityCompoent;
            if (this.WoundsTraitAbilityCompoent == null)
            {
                this.WoundsTraitAbilityCompoent = Game.GameData.WoundsTraitAbilityCompoent.Empty;
            }
        }
    }
    
    [System.Serializable]
    public class WoundsTraitAbilityGameDataReference : Onyx.GameDataReference
    {
        private WoundsTraitAbilityGameData m_data = null;
        /// <summary>
        /// Built once from DataTypeID and returned as the same array instance by GetDataTypes.
        /// </summary>
        static private System.Guid[] s_dataTypeIDs = new System.Guid[] {new System.Guid(Game.GameData.WoundsTraitAbilityGameData.DataTypeID)};
        
        public override System.Guid[] GetDataTypes()
        {
            return WoundsTraitAbilityGameDataReference.s_dataTypeIDs;
        }
        
        protected override Onyx.GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public WoundsTraitAbilityGameData Data
        {
            get
            {
                // Returns the cached ability when there is one; otherwise AssignReference resolves
                // it first.
                if (m_data != null)
                {
                    return m_data;
                }
                this.AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Lets a reference be used where the ability object is expected. It reads Data, so it
        /// resolves the reference on first use, and a null reference throws a
        /// NullReferenceException.
        /// </summary>
        static public implicit operator WoundsTraitAbilityGameData (WoundsTraitAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // Resolution goes through ResourceManager by the current ID; an object of a different
            // type gives null.
            m_data = ResourceManager.GetGameDataObject(this.ID) as WoundsTraitAbilityGameData;
            if (m_data == null)
            {
                m_data = WoundsTraitAbilityGameData.Empty;
                // During play an unresolved ID is cleared to Guid.Empty, while m_data keeps the
                // Empty ability so later reads still get an object.
                if (UnityEngine.Application.isPlaying)
                {
                    this.ID = System.Guid.Empty;
                }
            }
        }

        public Game.GameData.GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    // The component getters share one pattern: use the cached data if present,
                    // otherwise resolve first and then read, relying on AssignReference leaving
                    // m_data set.
                    return m_data.GenericAbilityComponent;
                }
                this.AssignReference();
                return m_data.GenericAbilityComponent;
            }
        }

        public Game.GameData.WoundsTraitAbilityCompoent WoundsTraitAbilityCompoent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.WoundsTraitAbilityCompoent;
                }
                this.AssignReference();
                return m_data.WoundsTraitAbilityCompoent;
            }
        }

        public Game.GameData.ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.ProgressionUnlockableComponent;
                }
                this.AssignReference();
                return m_data.ProgressionUnlockableComponent;
            }
        }

        public int WoundDamageConversionPercent
        {
            get
            {
                // Wound values are read through the WoundsTraitAbilityCompoent property, so a read
                // may trigger the first resolution.
                return this.WoundsTraitAbilityCompoent.WoundDamageConversionPercent;
            }
        }

        public int OutgoingWoundDamageConversionPercent
        {
            get
            {
                return this.WoundsTraitAbilityCompoent.OutgoingWoundDamageConversionPercent;
            }
        }

        public int WoundNumberMax
        {
            get
            {
                return this.WoundsTraitAbilityCompoent.WoundNumberMax;
            }
        }

        public int WoundThreshold
        {
            get
            {
                return this.WoundsTraitAbilityCompoent.WoundThreshold;
            }
        }
    }
}
