/*
 * Holds the sound data for inventory items: a list of per-item audio entries and a sound bank
 * name, taken from two separate components. AssignComponentLinks links each component on its own
 * after the base links and gives each the Empty of its type when it is missing. A record may
 * therefore carry one real component and one empty one. The reference resolves its ID through
 * ResourceManager on first access, caches the record, and routes ItemAudioEventList and SoundBank
 * through two lazily resolving component properties.
 */
using System;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// This type of asset has data outside of the components, so it's named GameData to be consistent with equipment, spells, etc.  GameData
    /// is the preferred name over data components since that's the best name we had in the past for this type of serialized data.
    /// </summary>

    public class InventoryItemAudioEventListGameData : GameDataObject
    {
        #region Fields And Properties

        public const string DataTypeID = "1fd85c65-abcc-471d-bf79-0c3fe1bc688f";
        public const string BundleName = "audio";

        /// <summary>
        /// Created on the first read of Empty and shared by every reference whose lookup fails.
        /// </summary>
        private static InventoryItemAudioEventListGameData s_empty;
        public static InventoryItemAudioEventListGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new InventoryItemAudioEventListGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        // Components:

        public InventoryItemAudioEventListComponent InventoryItemAudioEventListComponent { get; private set; }
        public AudioEventListComponent AudioEventListComponent { get; private set; }

        //////////////////////////////////////////////////////
        // InventoryItemAudioEventListGameData

        public InventoryAudioItem[] ItemAudioEventList { get { return InventoryItemAudioEventListComponent.ItemAudioEventList; } }
        public string SoundBank { get { return AudioEventListComponent.SoundBank; } }

        #endregion // Fields And Properties

        #region Init

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Each component is looked up and replaced with its own Empty independently, so a
            // missing AudioEventListComponent does not affect the item list, and the reverse.
            InventoryItemAudioEventListComponent = GetComponent(typeof(InventoryItemAudioEventListComponent)) as InventoryItemAudioEventListComponent;
            if (InventoryItemAudioEventListComponent == null)
            {
                InventoryItemAudioEventListComponent = Game.GameData.InventoryItemAudioEventListComponent.Empty;
            }
            AudioEventListComponent = GetComponent(typeof(AudioEventListComponent)) as AudioEventListComponent;
            if (AudioEventListComponent == null)
            {
                AudioEventListComponent = Game.GameData.AudioEventListComponent.Empty;
            }
        }

        #endregion // Init
    }


    [Serializable()]
    public class InventoryItemAudioEventListGameDataReference : GameDataReference
    {
        private InventoryItemAudioEventListGameData m_data;

        public InventoryItemAudioEventListGameDataReference() : base()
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

        public InventoryItemAudioEventListGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }
                else
                {
                    AssignReference();
                    return m_data;
                }
            }
        } 

        public override void AssignReference()
        {
            base.AssignReference();
            
            //Updates the data to point to the newly assigned reference
            m_data = ResourceManager.GetGameDataObject(ID) as InventoryItemAudioEventListGameData;
            
            //reset to default value if this is null
            if (m_data == null)
            {
                // The as cast above gives null for a missing ID and for an object of another type;
                // both cases end with the shared empty record.
                m_data = InventoryItemAudioEventListGameData.Empty;

                //in game this is considered an error
                if (UnityEngine.Application.isPlaying)
                {
                    // The ID is cleared to Guid.Empty only in play mode. m_data is left non-null
                    // either way, so later reads do not retry the lookup.
                    ID = System.Guid.Empty;
                }
            }
        }

        public InventoryItemAudioEventListComponent InventoryItemAudioEventListComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.InventoryItemAudioEventListComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.InventoryItemAudioEventListComponent;
                }
            }
        }

        /// <summary>
        /// Follows the same lazy pattern as the component property above; whichever is read first
        /// resolves the record for both.
        /// </summary>
        public AudioEventListComponent AudioEventListComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AudioEventListComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.AudioEventListComponent;
                }
            }
        }

        // InventoryItemAudioEventListGameData:

        public InventoryAudioItem[] ItemAudioEventList { get { return InventoryItemAudioEventListComponent.ItemAudioEventList; } }
		/// <summary>
		/// ItemAudioEventList and SoundBank come from different components but from the same cached
		/// record.
		/// </summary>
		public string SoundBank { get { return AudioEventListComponent.SoundBank; } }

        /// <summary>
        /// Holds the same GUID string as InventoryItemAudioEventListGameData.DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = { new Guid("1fd85c65-abcc-471d-bf79-0c3fe1bc688f")};
    }
}
