/*
 * Keeps a party-wide record of every spell seen in grimoires the party acquires, so other code can
 * ask whether a spell has been found. On awake it subscribes to the party's item-acquired event,
 * and it unsubscribes on destroy. The non-empty spells of each acquired grimoire are appended once
 * to a list held in a nested persistent-data object. Binary save writes that list as a count
 * followed by ability IDs, and binary load rebuilds it by resolving each ID through the resource
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Game.GameData;
using Onyx;
using Newtonsoft.Json;

namespace Game
{
    [System.Serializable]
    public class GrimoireCollectionManager : SingletonBehavior<GrimoireCollectionManager>, IPersistentData, IPersistentDataJson 
    {
        /// <summary>
        /// Returned by GetTypeID to tag this object's save data.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("930b170e-5213-42bb-b0d7-3657219d52f6");
        /// <summary>
        /// Load accepts only version 1, so raising this needs a matching case in Load's switch.
        /// </summary>
        public const int SaveVersion = 1;

        #region IPersistentData and IPersistentDataJson methods
        
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }
        
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }
        
        [System.NonSerialized]
        int m_loadVersion; // Remembers during gameplay the loaded save version for backwards compatibility: assume saves are backwards compatible but not forwards.

        [Serializable]
        class PersistentData
        {
            /// <summary>
            /// Unity does not serialize this list; it is persisted only through Save and Load, as a
            /// list of ability IDs.
            /// </summary>
            [System.NonSerialized]
            public List<GenericAbilityGameData> AbilitiesFound = new List<GenericAbilityGameData>();
        }
        [UnityEngine.HideInInspector]
        PersistentData m_persistentGrimoireCollectionManager = new PersistentData();

        List<GenericAbilityGameData> AbilitiesFound
        {
            get
            {
                return m_persistentGrimoireCollectionManager.AbilitiesFound;
            }
            set
            {
                m_persistentGrimoireCollectionManager.AbilitiesFound = value;
            }
        }

        /// <summary>
        /// Hook to do any processing of data before save.
        /// </summary>
        public virtual void PreSave()
        {
            // nothing
        }
        
        /// <summary>
        /// Hook to do any processing of data after load.
        /// </summary>
        public virtual void PostLoad()
        {
            // nothing
        }
        
        public virtual bool ShouldSave()
        {
            return true;
        }
        
        /// <summary>
        /// The layout is an int count, then one GUID per found ability in list order. LoadVersion1
        /// reads back exactly this sequence.
        /// </summary>
        public virtual void Save(System.IO.BinaryWriter writer)
        {
            // Container.
            Onyx.PersistentUtils.WriteInt(writer, m_persistentGrimoireCollectionManager.AbilitiesFound.Count);
            for (int i = 0; i < m_persistentGrimoireCollectionManager.AbilitiesFound.Count; ++i)
            {
                Onyx.PersistentUtils.WriteGuid(writer, m_persistentGrimoireCollectionManager.AbilitiesFound[i].ID);
            }
        }
        
        public virtual void SaveJson(StringBuilder writer)
        {
            // Writes only the IDs, as string array values, with a comma before every element
            // except the first.
            Onyx.PersistentUtils.WriteJsonArrayBegin(writer, "AbilitiesFound");
            for (int i = 0; i < m_persistentGrimoireCollectionManager.AbilitiesFound.Count; ++i)
            {
                if (i != 0)
                    Onyx.PersistentUtils.WriteJsonComma(writer);
                Onyx.PersistentUtils.WriteJsonArrayValue(writer, (m_persistentGrimoireCollectionManager.AbilitiesFound[i].ID).ToString());
            }
            Onyx.PersistentUtils.WriteJsonArrayEnd(writer);
        }

        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;

            // Registration happens before the version check, so the object is registered even when
            // an unknown version makes the switch below throw.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into GrimoireCollectionManager.");
            }
        }

        /// <summary>
        /// Reads nothing from jsonReader and only registers the object for post-load processing, so
        /// AbilitiesFound keeps whatever it already held.
        /// </summary>
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Perform POST processing actions - all of the data is loaded.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }
        
        void LoadVersion1(System.IO.BinaryReader reader)
        {
            // Cleared first so that a load replaces the list rather than appending to it.
            AbilitiesFound.Clear();
            int foundCount = Onyx.PersistentUtils.ReadInt(reader);
            for (int i = 0; i < foundCount; ++i)
            {
                // Because the list was emptied above, the element just added is at index i, which
                // lets the null check below address it directly.
                m_persistentGrimoireCollectionManager.AbilitiesFound.Add(ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GenericAbilityGameData);

                // Abilities that can no longer be found are replaced with the empty ability.
                if (m_persistentGrimoireCollectionManager.AbilitiesFound[i] == null)
                {
                    m_persistentGrimoireCollectionManager.AbilitiesFound[i] = GenericAbilityGameData.Empty;
                }
            }
        }

        #endregion

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // The subscription lasts for the object's lifetime, and OnyxDestroy removes it.
            PartyManager.OnPartyAcquiredItem.Subscribe(OnPartyAcquiredItem);
        }

        protected override void OnyxDestroy()
        {
            PartyManager.OnPartyAcquiredItem.UnsubscribeSafe(OnPartyAcquiredItem);
            base.OnyxDestroy();
        }
            
        /// <summary>
        /// Items that are not equippable grimoires are ignored. The grimoire's enumerator yields
        /// spells level by level and skips null or empty entries. The Contains check keeps each
        /// ability to one entry: if two acquired grimoires hold the same spell, it is added once.
        /// </summary>
        private void OnPartyAcquiredItem(Item item)
        {
            var equippable = item as Equippable;
            if (equippable != null)
            {
                if (equippable.IsGrimoire)
                {
                    foreach (var abilityData in equippable.Grimoire)
                    {
                        if (!AbilitiesFound.Contains(abilityData))
                        {
                            AbilitiesFound.Add(abilityData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty ability throws instead of returning false. Otherwise the result is true
        /// only if the ability was recorded from an acquired grimoire or restored from a save.
        /// </summary>
        public bool PartyHasFoundSpell(GenericAbilityGameData abilityData)
        {
            if (DataObject.IsNullOrEmpty(abilityData))
            {
                throw new ArgumentNullOrEmptyException("abilityData");
            }
                
            return AbilitiesFound.Contains(abilityData);
        }
    }
}
