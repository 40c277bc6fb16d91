/*
 * Persists the CompanionID, the other companion, the IsPlayer flag and the relationship threshold
 * through the save system's binary and JSON writers. The four values live in a PersistentData
 * object that the public properties read and write. Save writes them in a fixed order, and Load
 * picks a reader based on the stored version number. Only the version-4 layout restores every
 * field; versions 1 to 3 restore CompanionID and read past the values that follow it.
 */
using UnityEngine;
using System;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using Onyx;
using static Game.Conversation;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class CompanionConversation : IPersistentData, IPersistentDataJson
    {
		/// <summary>
		/// Fields are marked NonSerialized so Unity and .NET serialization skip them; they reach a
		/// save only through Save and SaveJson.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public Guid CompanionID = new Guid("00000000-0000-0000-0000-000000000000");
			[NonSerialized]
			public CompanionGameData OtherCompanion = CompanionGameData.Empty;
			[NonSerialized]
			public bool IsPlayer;
			[NonSerialized]
			public RelationshipThreshold Relationship;
		}

        public static readonly Guid TypeID = new Guid("7257b895-e390-4001-bdf3-a56aca6b67df");
        /// <summary>
        /// This is the layout Save writes and the case Load treats as current; older numbers stay
        /// readable only through their own LoadVersion methods.
        /// </summary>
        public const int SaveVersion = 4;

        /// <summary>
        /// Records the version passed to the last Load call; it is never written out.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;
        
        [HideInInspector]
		private PersistentData m_persistentCompanionConversation = new PersistentData();

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public Guid CompanionID 
		{ 
			get { return m_persistentCompanionConversation.CompanionID; }
			set { m_persistentCompanionConversation.CompanionID = value; } 
		}
		public CompanionGameData OtherCompanion 
		{ 
			get { return m_persistentCompanionConversation.OtherCompanion; }
			set { m_persistentCompanionConversation.OtherCompanion = value; } 
		}
		public bool IsPlayer 
		{ 
			get { return m_persistentCompanionConversation.IsPlayer; }
			set { m_persistentCompanionConversation.IsPlayer = value; } 
		}
		public RelationshipThreshold Relationship 
		{ 
			get { return m_persistentCompanionConversation.Relationship; }
			set { m_persistentCompanionConversation.Relationship = value; } 
		}

        public virtual void PreSave()
        {
        }

        public virtual void PostLoad()
        {
        }

        /// <summary>
        /// Should this data to be serialized into the save file
        /// </summary>
        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Binary order is CompanionID, the other companion's ID, IsPlayer, Relationship;
        /// LoadVersion4 reads the same sequence, so the two must change together.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
			writer.WriteGuid(m_persistentCompanionConversation.CompanionID);
			// A null OtherCompanion is written as Guid.Empty, and LoadVersion4 turns any id that
			// yields no CompanionGameData into CompanionGameData.Empty.
			if (m_persistentCompanionConversation.OtherCompanion != null)
			{
				writer.WriteGuid(m_persistentCompanionConversation.OtherCompanion.ID);
			}
			else
			{
				// write an empty guid
				writer.WriteGuid(System.Guid.Empty);
			}
			writer.WriteBool(m_persistentCompanionConversation.IsPlayer);
			writer.WriteEnum(m_persistentCompanionConversation.Relationship);
        }

        /// <summary>
        /// Writes the same four values as name/value pairs with a comma between each pair; no
        /// enclosing braces are written here.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
			writer.WriteJsonGuid("CompanionID", m_persistentCompanionConversation.CompanionID);
			writer.WriteJsonComma();
			if (m_persistentCompanionConversation.OtherCompanion != null)
			{
				writer.WriteJsonGuid("OtherCompanion", m_persistentCompanionConversation.OtherCompanion.ID);
			}
			else
			{
				// write an empty guid
				writer.WriteJsonGuid("OtherCompanion", System.Guid.Empty);
			}
			writer.WriteJsonComma();
			writer.WriteJsonBool("IsPlayer", m_persistentCompanionConversation.IsPlayer);
			writer.WriteJsonComma();
			writer.WriteJsonEnum("Relationship", m_persistentCompanionConversation.Relationship);
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            // Registration happens before the version check, so the object is registered even when
            // an unknown version makes the switch throw.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            // Each case consumes exactly the bytes its version wrote, keeping the reader aligned
            // for the data that follows in the stream.
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion4(reader);
                    break;
                case 3:
                    LoadVersion3(reader);
                    break;
                case 2:
                    LoadVersion2(reader);
                    break;
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version.ToString() + " passed into CompanionConversation.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            // Registers the object with version 1 and reads nothing from jsonReader, so the fields
            // keep their current values.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }


        private void LoadVersion4(BinaryReader reader)
        {
			m_persistentCompanionConversation.CompanionID = reader.ReadGuid();
			// The stored id is resolved back to game data; the as-cast yields null when the lookup
			// returns something other than CompanionGameData.
			m_persistentCompanionConversation.OtherCompanion = ResourceManager.GetGameDataObject(reader.ReadGuid()) as CompanionGameData;
			if (m_persistentCompanionConversation.OtherCompanion == null)
			{
				m_persistentCompanionConversation.OtherCompanion = CompanionGameData.Empty;
			}
			m_persistentCompanionConversation.IsPlayer = reader.ReadBool();
			m_persistentCompanionConversation.Relationship = (RelationshipThreshold)reader.ReadEnum(typeof(RelationshipThreshold));
        }
        
        /// <summary>
        /// After CompanionID, version 3 stored a Guid, an int and a float, which are read and
        /// discarded so the stream position stays correct; OtherCompanion, IsPlayer and
        /// Relationship keep their defaults.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            m_persistentCompanionConversation.CompanionID = reader.ReadGuid();
            reader.ReadGuid();
            reader.ReadInt();
            reader.ReadFloat();
        }

        /// <summary>
        /// Same as version 3 but without the trailing float.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            m_persistentCompanionConversation.CompanionID = reader.ReadGuid();
            reader.ReadGuid();
            reader.ReadInt();
        }

        /// <summary>
        /// Version 1 held only two Guids; the second is skipped.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentCompanionConversation.CompanionID = reader.ReadGuid();
            reader.ReadGuid();
        }
    }
}
