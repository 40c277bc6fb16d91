/*
 * Gives a party-member object in the scene an identity derived from its companion game data,
 * building on InstanceID's save and id-tracking logic. Save writes the base class's version number
 * before the base data, and LoadVersion1 reads that number back to drive base.Load. ValidateGUID
 * keeps one live object per companion Guid in the shared s_extantObjects dictionary. OnyxDestroy
 * removes the object from the id dictionaries before the base teardown runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Onyx;
using Game.GameData;

namespace Game
{
    /// <summary>
    /// A MonoBehaviour that serves only as a UID system.
    /// </summary>
    [Serializable]
    public class CompanionInstanceID : InstanceID
    {
        public static readonly Guid TypeID = new Guid("e4dc2073-82ff-4373-b543-cc28b8ebb104");
        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion;

		[Serializable]
		private class PersistentData  
		{
			
		}

        /// <summary>
        /// Reference to the Companion GameData corresponding to this CompanionInstance.
        /// </summary>
        public CompanionGameDataReference Companion;

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            // The int written first is the base class's version, not this class's SaveVersion;
            // LoadVersion1 reads it back and hands it to base.Load.
            writer.WriteInt(base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            // Unlike Save, no version number is written before the base data.
            base.SaveJson(writer);
        }
        
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                        throw new System.Exception("Invalid version number " + version.ToString() + " passed into CompanionInstanceID.");
            }
        }
        
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int classSaveVersion = reader.ReadInt();

            base.Load(reader, classSaveVersion);
        }


        public override void ValidateGUID()
        {
            // Prefab objects carry no identity: any assigned Guid or unique id string is cleared.
            if (IsFromPrefab)
            {
                if (Guid != Guid.Empty || GetUniqueIDString() != String.Empty)
                {
                    AssignEmptyGUID(this);
                }
            }
            else
            {
				// Scene objects are keyed by their companion's Guid, so two objects for the same
				// companion map to the same dictionary entry.
				Guid companionGuid = GetCompanionGuid();
                GameObject outObject = null;
                if (s_extantObjects.TryGetValue(companionGuid, out outObject))
                {
                    // An entry whose object compares null under Unity's == has been destroyed, so
                    // this object takes over the slot without a new AssignGUID call.
                    if (outObject == null)
                    {
                        s_extantObjects[companionGuid] = gameObject;
                    }
                    else if (outObject != this.gameObject)
                    {
                        // A second live object for the same companion logs an error and is then
                        // assigned the same Guid; if the entry already points at this object,
                        // nothing happens.
                        UnityEngine.Debug.LogError("ValidateGuid(): Two instances found of Companion " + Companion.Data.DebugName + ". Obj1 = " + s_extantObjects[companionGuid].name + ", Obj2 = " + name + ". Obj2 will replace Obj1 in the extant object Dictionary.");
                        AssignGUID(this, companionGuid);
                    }
                }
                else
                {
                    AssignGUID(this, companionGuid);
                }
            }
        }

        override protected void OnyxDestroy()
        {            
            RemoveFromInstanceIDObjectDictionaries();
            base.OnyxDestroy();
        }

        public string GetCompanionUniqueID()
        {
            return GetCompanionGuid().ToString();
        }

		public Guid GetCompanionGuid()
		{
			// Without a companion reference, the Guid is built from the object's unique id string
			// instead.
			if (DataReference.IsNullOrEmpty(Companion))
			{
				return ScriptManager.StringToGuid(GetUniqueIDString());
			}

			return Companion.Data.CompanionGuid;
		}

		public static Guid GetSpecialGuid(CompanionGameData companion)
		{
			if (DataObject.IsNullOrEmpty(companion))
			{
				// An empty companion gets a fresh random Guid on every call, so repeated calls
				// return different values.
				return Guid.NewGuid();
			}

			return companion.CompanionGuid;
		}
    }
}
