/*
 * Persists a character's class, subclass, class level and power points for the save system. All
 * state lives in a nested serializable record, reached through wrapper properties. Load records
 * the stream version, registers the object with SaveLoadManager and reads the fields in the order
 * Save writes them. Version 1 streams hold only the old enum class and no class record, so
 * PostLoad must run after Load to turn that enum into a class record. Copy and Clear duplicate the
 * object or reset its subclass and counters.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

namespace Game
{
	// This object is used to persist what Character Class you currently are and your 
	// level in that class. This is part of the Class Based level up system.
	[System.Serializable]
	public class CharacterClassLevelData : Onyx.IPersistentData, Onyx.IPersistentDataJson, ICloneable
	{
		/// <summary>
		/// Save always writes this layout. Load accepts this version and version 1.
		/// </summary>
		public const int SaveVersion = 2;
		public static readonly Guid TypeID = new Guid("616cc885-0024-4a44-ab72-554f760ec538");

		/// <summary>
		/// Kept from Load so that PostLoad can tell whether the old enum still has to be converted.
		/// </summary>
		[System.NonSerialized]
		int m_loadVersion;

		[UnityEngine.SerializeField]
		PersistentData m_persistentCharacterClassLevelData = new PersistentData();

		[Serializable]
		private class PersistentData
		{
			/// <summary>
			/// Unity serialization skips this field, but Save and SaveJson still write it. It
			/// carries a real value only between loading a version 1 stream and PostLoad.
			/// </summary>
			[NonSerialized]
			public GameData.CharacterClass OldCharacterClass = GameData.CharacterClass.None;
			/// <summary>
			/// Defaults are Empty records rather than null, and the load paths put Empty back
			/// whenever a GUID lookup fails.
			/// </summary>
			public GameData.CharacterClassGameData CharacterClass = GameData.CharacterClassGameData.Empty;
			public GameData.CharacterSubClassGameData CharacterSubClass = GameData.CharacterSubClassGameData.Empty;
			public int ClassLevel = 0;
			public int ClassPowerPoints = 0;
		}

		public CharacterClassLevelData()
		{
		}

		/// <summary>
		/// The subclass is reset and the level set to 0, so HasClass stays false until ClassLevel
		/// is raised.
		/// </summary>
		public CharacterClassLevelData(GameData.CharacterClassGameData characterClass)
		{
			CharacterClass = characterClass;
			CharacterSubClass = GameData.CharacterSubClassGameData.Empty;
			ClassLevel = 0;
		}

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion ()
		{
			return CharacterClassLevelData.SaveVersion;
		}

		GameData.CharacterClass OldCharacterClass
		{
			get
			{
				return m_persistentCharacterClassLevelData.OldCharacterClass;
			}
			set
			{
				m_persistentCharacterClassLevelData.OldCharacterClass = value;
			}
		}

		public GameData.CharacterClassGameData CharacterClass
		{
			get
			{
				return m_persistentCharacterClassLevelData.CharacterClass;
			}
			set
			{
				m_persistentCharacterClassLevelData.CharacterClass = value;
			}
		}

		public GameData.CharacterSubClassGameData CharacterSubClass
		{
			get
			{
				return m_persistentCharacterClassLevelData.CharacterSubClass;
			}
			set
			{
				m_persistentCharacterClassLevelData.CharacterSubClass = value;
			}
		}

		public int ClassLevel
		{
			get
			{
				return m_persistentCharacterClassLevelData.ClassLevel;
			}
			set
			{
				m_persistentCharacterClassLevelData.ClassLevel = value;
			}
		}

		int ClassPowerPoints
		{
			get
			{
				return m_persistentCharacterClassLevelData.ClassPowerPoints;
			}
			set
			{
				m_persistentCharacterClassLevelData.ClassPowerPoints = value;
			}
		}

		public virtual void PreSave ()
		{
		}

		public virtual bool ShouldSave ()
		{
			return true;
		}

		/// <summary>
		/// The order is enum, class GUID, subclass GUID, level, power points. LoadVersion2 reads in
		/// exactly this order, so changing one side needs the other side and a new SaveVersion. A
		/// null record is written as Guid.Empty.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
			Onyx.PersistentUtils.WriteEnum(writer, m_persistentCharacterClassLevelData.OldCharacterClass);
			if (m_persistentCharacterClassLevelData.CharacterClass != null)
			{
				Onyx.PersistentUtils.WriteGuid(writer, m_persistentCharacterClassLevelData.CharacterClass.ID);
			}
			else
			{
				Onyx.PersistentUtils.WriteGuid(writer, Guid.Empty);
			}
			if (m_persistentCharacterClassLevelData.CharacterSubClass != null)
			{
				Onyx.PersistentUtils.WriteGuid(writer, m_persistentCharacterClassLevelData.CharacterSubClass.ID);
			}
			else
			{
				Onyx.PersistentUtils.WriteGuid(writer, Guid.Empty);
			}
			Onyx.PersistentUtils.WriteInt(writer, m_persistentCharacterClassLevelData.ClassLevel);
			Onyx.PersistentUtils.WriteInt(writer, m_persistentCharacterClassLevelData.ClassPowerPoints);
		}

		/// <summary>
		/// Uses the same field names and order as the binary layout. LoadJson does not read these
		/// values back.
		/// </summary>
		public virtual void SaveJson(StringBuilder writer)
		{
			Onyx.PersistentUtils.WriteJsonEnum(writer, "OldCharacterClass", m_persistentCharacterClassLevelData.OldCharacterClass);
			Onyx.PersistentUtils.WriteJsonComma(writer);
			
			if (m_persistentCharacterClassLevelData.CharacterClass != null)
			{
				Onyx.PersistentUtils.WriteJsonGuid(writer, "CharacterClass", m_persistentCharacterClassLevelData.CharacterClass.ID);
			}
			else
			{
				Onyx.PersistentUtils.WriteJsonGuid(writer, "CharacterClass", Guid.Empty);
			}
			Onyx.PersistentUtils.WriteJsonComma(writer);

			if (m_persistentCharacterClassLevelData.CharacterSubClass != null)
			{
				Onyx.PersistentUtils.WriteJsonGuid(writer, "CharacterSubClass", m_persistentCharacterClassLevelData.CharacterSubClass.ID);
			}
			else
			{
				Onyx.PersistentUtils.WriteJsonGuid(writer, "CharacterSubClass", Guid.Empty);
			}
			Onyx.PersistentUtils.WriteJsonComma(writer);

			Onyx.PersistentUtils.WriteJsonInt(writer, "ClassLevel", m_persistentCharacterClassLevelData.ClassLevel);
			Onyx.PersistentUtils.WriteJsonComma(writer);
			
			Onyx.PersistentUtils.WriteJsonInt(writer, "ClassPowerPoints", m_persistentCharacterClassLevelData.ClassPowerPoints);
		}

		public virtual void Load(BinaryReader reader, int version)
		{
			// Stored before the dispatch so that PostLoad sees the version of the last binary
			// load.
			m_loadVersion = version; 

			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			switch(m_loadVersion)
			{
			case 2:
				{
					LoadVersion2(reader);
					break;
				}
			case 1:
				{
					LoadVersion1(reader);
					break;
				}
			// Any version other than 1 or 2 throws, including 0 and any version above SaveVersion.
			default:
				throw new Exception("Invalid version number " + version + " passed into CharacterClassLevelData.");
			}
		}

		/// <summary>
		/// Only registers the object, as version 1, and reads no fields. The current values stay in
		/// place and m_loadVersion is not changed.
		/// </summary>
		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}

		void LoadVersion2(BinaryReader reader)
		{
			m_persistentCharacterClassLevelData.OldCharacterClass = (GameData.CharacterClass)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.CharacterClass));
			// If the GUID finds no object, or finds one of another type, the `as` cast gives null,
			// which the next check turns into Empty.
			m_persistentCharacterClassLevelData.CharacterClass = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CharacterClassGameData;
			if (m_persistentCharacterClassLevelData.CharacterClass == null)
			{
				m_persistentCharacterClassLevelData.CharacterClass = GameData.CharacterClassGameData.Empty;
			}
			m_persistentCharacterClassLevelData.CharacterSubClass = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CharacterSubClassGameData;

			if (m_persistentCharacterClassLevelData.CharacterSubClass == null)
			{
				m_persistentCharacterClassLevelData.CharacterSubClass = GameData.CharacterSubClassGameData.Empty;
			}
			m_persistentCharacterClassLevelData.ClassLevel = Onyx.PersistentUtils.ReadInt(reader);
			m_persistentCharacterClassLevelData.ClassPowerPoints = Onyx.PersistentUtils.ReadInt(reader);
		}

		/// <summary>
		/// The version 1 layout has no class GUID: enum, subclass GUID, level, power points.
		/// CharacterClass keeps its current value until PostLoad replaces it.
		/// </summary>
		void LoadVersion1(BinaryReader reader)
		{
			m_persistentCharacterClassLevelData.OldCharacterClass = (GameData.CharacterClass)Onyx.PersistentUtils.ReadEnum(reader, typeof(GameData.CharacterClass));
			m_persistentCharacterClassLevelData.CharacterSubClass = ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GameData.CharacterSubClassGameData;

			if (m_persistentCharacterClassLevelData.CharacterSubClass == null)
			{
				m_persistentCharacterClassLevelData.CharacterSubClass = GameData.CharacterSubClassGameData.Empty;
			}
			m_persistentCharacterClassLevelData.ClassLevel = Onyx.PersistentUtils.ReadInt(reader);
			m_persistentCharacterClassLevelData.ClassPowerPoints = Onyx.PersistentUtils.ReadInt(reader);
		}

		public void PostLoad()
		{
			// The enum's integer value indexes Mappings. For example, an enum value of 3 takes
			// Mappings[3].ClassGameData. That integer must be inside the Mappings range. The enum
			// is then set to None, so later saves write no stale value.
			if (m_loadVersion < 2)
			{
				CharacterClass = GameData.OldCharacterClassMappingsGameData.Instance.Mappings[(int)OldCharacterClass].ClassGameData;
				OldCharacterClass = GameData.CharacterClass.None;
			}
		}

		public int GetClassLevel()
		{
			return ClassLevel;
		}

		/// <summary>
		/// Both power point getters throw whatever the object holds or the arguments passed.
		/// </summary>
		[System.Obsolete("Power Points are no longer used.")]
		public int GetClassPowerPoints()
		{
			throw new NotSupportedException();
		}

		[System.Obsolete("Power Points are no longer used.")]
		public int GetClassPowerPointsMinusClass(GameData.CharacterClassGameData cclass, int levels = 1)
		{
			throw new NotSupportedException();
		}

		public bool HasClass()
		{
			// Only the level is checked. An object with a class record but level 0 counts as
			// having no class.
			return ClassLevel > 0;
		}

		public object Clone()
		{
			return Copy();
		}

		/// <summary>
		/// Built through the constructor, then overwritten. OldCharacterClass is not copied, so the
		/// copy holds None, and it shares the class and subclass record references.
		/// </summary>
		public CharacterClassLevelData Copy()
		{
			CharacterClassLevelData o = new CharacterClassLevelData(CharacterClass);
			o.CharacterSubClass = this.CharacterSubClass;
			o.ClassLevel = this.ClassLevel;
			o.ClassPowerPoints = this.ClassPowerPoints;
			return o;
		}

		public override string ToString()
		{
			return CharacterClass.ToString() + ", " + CharacterSubClass.ToString() + ", Level = " + ClassLevel.ToStringInvariant();
		}

		/// <summary>
		/// CharacterClass and OldCharacterClass are left as they are. After Clear, HasClass returns
		/// false.
		/// </summary>
		public void Clear()
		{
			CharacterSubClass = GameData.CharacterSubClassGameData.Empty;
			ClassLevel = 0;
			ClassPowerPoints = 0;
		}
	}
}
