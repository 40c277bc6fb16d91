/*
 * Holds global bestiary settings, a level-scaling threshold modifier and the default reveal
 * points, read from a BestiarySettingsComponent. Two shared objects exist: Empty, a fallback built
 * on demand, and Instance, the first BestiarySettingsGameData the resource manager supplies,
 * cached after the first non-null lookup. AssignComponentLinks must run before the settings
 * properties are read, since they forward to the component it sets. The serializable reference
 * loads a settings object by ID lazily, falls back to Empty, and clears its ID at runtime when the
 * lookup fails.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class BestiarySettingsGameData : GameDataObject
    {
        /// <summary>
        /// BestiarySettingsGameDataReference uses this to build its list of allowed data types.
        /// </summary>
        public const string DataTypeID = "a8333031-150e-4ef4-9a93-2eb1ef8f94f0";
        public const string BundleName = "global";

        public BestiarySettingsGameData()
        {
        }

        static BestiarySettingsGameData s_empty = null;
        public static BestiarySettingsGameData Empty
        {
            // setter for singeltons is not relevant
            get
            {
                // The object is created once and shared, and it is never null after this getter
                // returns.
                if (s_empty == null)
                {
                    s_empty = new BestiarySettingsGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        static BestiarySettingsGameData s_instance = null;
        public static BestiarySettingsGameData Instance
        {
            // setter for singeltons is not relevant
            get
            {
                // Only a non-null result is kept; while the lookup yields null, every access
                // repeats it.
                if (s_instance == null)
                {
                    // The first settings object found is taken rather than one chosen by ID, so
                    // when several are loaded only one is ever used here.
                    s_instance = ResourceManager.GetFirstGameDataObject<BestiarySettingsGameData>();
                }
                return s_instance;
            }
        }

        public BestiarySettingsComponent BestiarySettingsComponent { get; private set; }

        public int LevelScalingThresholdModifier
        {
            get { return this.BestiarySettingsComponent.LevelScalingThresholdModifier; }
        }

        public BestiaryRevealPointOverride[] DefaultReveal
        {
            get { return this.BestiarySettingsComponent.DefaultReveal; }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // A component that is missing or of another type becomes null and is replaced by
            // BestiarySettingsComponent.Empty.
            this.BestiarySettingsComponent = this.GetComponent(typeof(BestiarySettingsComponent)) as BestiarySettingsComponent;
            if (this.BestiarySettingsComponent == null)
            {
                this.BestiarySettingsComponent = BestiarySettingsComponent.Empty;
            }
        }
    }

    [System.Serializable]
    public class BestiarySettingsGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(BestiarySettingsGameData.DataTypeID) };

        private BestiarySettingsGameData m_data = null;

        public BestiarySettingsGameDataReference()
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
        public BestiarySettingsGameData Data
        {
            get
            {
                // Later reads return the cached object without another lookup.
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

            // When the lookup fails, the reference falls back to the shared Empty object, and only
            // during play is the ID also reset to Guid.Empty.
            m_data = ResourceManager.GetGameDataObject(ID) as BestiarySettingsGameData;
            if (m_data == null)
            {
                m_data = BestiarySettingsGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public BestiarySettingsComponent BestiarySettingsComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.BestiarySettingsComponent;
                }

                AssignReference();

                // m_data cannot be null here, because AssignReference ends with either the object
                // it found or Empty.
                return m_data.BestiarySettingsComponent;
            }
        }

        public int LevelScalingThresholdModifier
        {
            get { return this.BestiarySettingsComponent.LevelScalingThresholdModifier; }
        }

        public BestiaryRevealPointOverride[] DefaultReveal
        {
            get { return this.BestiarySettingsComponent.DefaultReveal; }
        }
    }
}
