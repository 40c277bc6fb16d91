/*
 * Holds a character's base defenses, accuracy bonuses and health, read from a BaseStatsComponent
 * attached to a game data object. It also provides a serializable reference that loads that object
 * by ID on demand. BaseStatsGameData resolves its component once in AssignComponentLinks, and
 * every stat property forwards to it, so that call must happen before any stat is read. The
 * reference caches the loaded object in m_data; when the lookup fails it substitutes the shared
 * Empty instance and, in play mode, clears its ID. Its stat properties go through the same lazy
 * load, so reading any of them triggers the lookup.
 */
using Game.GameData;
using Newtonsoft.Json;
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class BaseStatsGameData : GameDataObject
    {
        /// <summary>
        /// BaseStatsGameDataReference parses this into a Guid to tell the resource system which
        /// data type a reference may point to.
        /// </summary>
        public const string DataTypeID = "9450cc6b-d18e-429f-a7a6-9069062972c3";
        public const string BundleName = "characters";

        public BaseStatsGameData()
        {
        }

        static BaseStatsGameData s_empty = null;
        public static BaseStatsGameData Empty
        {
            // setter for singeltons is not relevant
            get
            {
                // The object is built on first access and shared by every caller afterwards,
                // including references whose lookup failed, so later reads return the same object.
                if (s_empty == null)
                {
                    s_empty = new BaseStatsGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// This is null until AssignComponentLinks runs, and every forwarding property below
        /// dereferences it.
        /// </summary>
        public BaseStatsComponent BaseStatsComponent { get; private set; }

        public bool IsPlayerClass
        {
            get { return this.BaseStatsComponent.IsPlayerClass; }
        }

        public int BaseDeflection
        {
            get { return this.BaseStatsComponent.BaseDeflection; }
        }

        public int BaseFortitude
        {
            get { return this.BaseStatsComponent.BaseFortitude; }
        }



        public int BaseReflexes
        {
            get { return this.BaseStatsComponent.BaseReflexes; }
        }



        public int BaseWill
        {
            get { return this.BaseStatsComponent.BaseWill; }
        }



        public int MeleeAccuracyBonus
        {
            get { return this.BaseStatsComponent.MeleeAccuracyBonus; }
        }



        public int RangedAccuracyBonus
        {
            get { return this.BaseStatsComponent.RangedAccuracyBonus; }
        }



        public int MaxHealth
        {
            get { return this.BaseStatsComponent.MaxHealth; }
        }



        public int HealthPerLevel
        {
            get { return this.BaseStatsComponent.HealthPerLevel; }
        }



        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // The as cast yields null both when no component is found and when the one found has
            // another type, and either case takes the fallback below.
            this.BaseStatsComponent = this.GetComponent(typeof(BaseStatsComponent)) as BaseStatsComponent;
            if (this.BaseStatsComponent == null)
            {
                this.BaseStatsComponent = BaseStatsComponent.Empty;
            }
        }

        /// <summary>
        /// Retrieves the base defense value for the given defense type
        /// </summary>
        public int GetBaseDefense(DefenseType type)
        {
            // Each defense type maps to its forwarding property, for example DefenseType.Will
            // returns BaseWill. Any value not listed here returns 0 rather than throwing.
            switch (type)
            {
                case DefenseType.Deflect:
                    return BaseDeflection;
                case DefenseType.Fortitude:
                    return BaseFortitude;
                case DefenseType.Reflex:
                    return BaseReflexes;
                case DefenseType.Will:
                    return BaseWill;
                default:
                    return 0;
            }
        }
    }

    [System.Serializable]
    public class BaseStatsGameDataReference : GameDataReference
    {
        /// <summary>
        /// The array is static and shared by all instances, and GetDataTypes returns this same
        /// array on every call.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(BaseStatsGameData.DataTypeID) };

        private BaseStatsGameData m_data = null;

        public BaseStatsGameDataReference()
        {
        }


        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        // This class is special and assumes that a dataset must always be set unless ID == Empty
        public BaseStatsGameData Data
        {
            get
            {
                // Only a read with an unset cache performs a lookup; every later read returns the
                // cached object.
                if (m_data != null)
                {
                    // We have been assigned, we are good to go
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast turns both a missing object and an object of another data type into
            // null, so both end in the Empty fallback.
            m_data = ResourceManager.GetGameDataObject(ID) as BaseStatsGameData;
            if (m_data == null)
            {
                m_data = BaseStatsGameData.Empty;
                // In play mode the unresolved ID is cleared to Guid.Empty. Outside play mode the
                // stored ID is left unchanged, so the serialized value survives a failed lookup.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public BaseStatsComponent BaseStatsComponent
        {
            get
            {
                // After AssignReference, m_data is at least the Empty instance, whose getter
                // always builds one, so the read after the call cannot see null.
                if (m_data != null)
                {
                    return m_data.BaseStatsComponent;
                }

                AssignReference();

                return m_data.BaseStatsComponent;
            }
        }

        public bool IsPlayerClass
        {
            get { return this.BaseStatsComponent.IsPlayerClass; }
        }

        public int BaseDeflection
        {
            get { return this.BaseStatsComponent.BaseDeflection; }
        }

        public int BaseFortitude
        {
            get { return this.BaseStatsComponent.BaseFortitude; }
        }

        public int BaseReflexes
        {
            get { return this.BaseStatsComponent.BaseReflexes; }
        }

        public int BaseWill
        {
            get { return this.BaseStatsComponent.BaseWill; }
        }

        public int MeleeAccuracyBonus
        {
            get { return this.BaseStatsComponent.MeleeAccuracyBonus; }
        }

        public int RangedAccuracyBonus
        {
            get { return this.BaseStatsComponent.RangedAccuracyBonus; }
        }

        public int MaxHealth
        {
            get { return this.BaseStatsComponent.MaxHealth; }
        }

        public int HealthPerLevel
        {
            get { return this.BaseStatsComponent.HealthPerLevel; }
        }
    }
}
