/*
 * Keeps the saved state of one character's animal companion and drives its life cycle: it respawns
 * the companion while its summoning ability is active, carries progression abilities over to it,
 * and restores its position, health, stealth and auto-attack settings. Every persisted value lives
 * in the nested PersistentData object, reached through forwarding properties, and is written by
 * Save or SaveJson and read back by the Load method picked by save version. PreSave copies live
 * companion state into that store before writing. PostLoad resolves the summoning ability by ID
 * and flags the saved position for the next respawn. OnyxUpdate polls on every update and calls
 * RespawnAnimalCompanion when the ability is active but no companion object exists.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using System.Collections.Generic;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
	/// <summary>
	/// Saved and loaded through IPersistentData with a hand-written binary layout; the JSON
	/// interface only writes, and LoadJson reads nothing from its reader.
	/// </summary>
	[System.Serializable]
	public class AnimalCompanionManager : OnyxBehavior, IPersistentData, IPersistentDataJson, IAbilityOwner
	{
		/// <summary>
		/// Fixed identifier that GetTypeID hands to the save system for this component type.
		/// </summary>
		public static readonly System.Guid TypeID	= new System.Guid( "c85755f9-b081-44c6-b36d-7032cdc9ea74" );

		public virtual System.Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Version stamped on new saves; it must match the layout Save writes and the case Load
		/// dispatches to LoadVersion8.
		/// </summary>
		public const int SaveVersion = 8;

        /// <summary>
        /// Remembers which layout the last Load used so PostLoad can migrate values that older
        /// layouts did not contain.
        /// </summary>
        [System.NonSerialized]
        private int m_loadVersion = 0;

		// Begin PersistentData block. If you change anything in this block, update the SaveVersion constant and the Save and Load functions.

		[System.Serializable]
		private class PersistentData
		{
			/// <summary>
			/// Every field here is NonSerialized, so engine serialization skips them and they only
			/// persist through the explicit Save and Load methods below.
			/// </summary>
			[System.NonSerialized]
			public List<GenericAbilityGameData> Abilities = new List<GenericAbilityGameData>();

			[System.NonSerialized]
			public string AnimalName = string.Empty;

			[System.NonSerialized]
			public Vector3 m_position = new Vector3(0,0,0);

			[System.NonSerialized]
			public Quaternion m_rotation = new Quaternion(0,0,0,1);

			[System.NonSerialized]
			public bool m_active = false;

			[System.NonSerialized]
			public System.Guid m_animalCompanionAbility = new System.Guid("00000000-0000-0000-0000-000000000000");

			[System.NonSerialized]
			public float m_healthRatio = 1f;

			[System.NonSerialized]
			public bool m_isStealthed = false;

			[System.NonSerialized]
			public bool m_serializedPartyAIEnabled = false;

			[System.NonSerialized]
			public AutoAttackState m_serializedAutoAttackState = AutoAttackState.Off;

			[System.NonSerialized]
			public AutoAttackType m_serializedAutoAttackType = AutoAttackType.Aggressive;

			[System.NonSerialized]
			public List<GenericAbilityGameData> AbilitiesLevel1 = new List<GenericAbilityGameData>();

			/// <summary>
			/// Restores every field to its initializer value; each LoadVersion method calls this
			/// first, so any field an older layout lacks keeps these defaults.
			/// </summary>
			public void Clear()
			{
				Abilities.Clear();
				AnimalName = string.Empty;
				m_position = new Vector3(0,0,0);
				m_rotation = new Quaternion(0,0,0,1);
				m_active = false;
				m_animalCompanionAbility = new System.Guid("00000000-0000-0000-0000-000000000000");
				m_healthRatio = 1f;
				m_isStealthed = false;
				m_serializedPartyAIEnabled = false;
				m_serializedAutoAttackState = AutoAttackState.Off;
				m_serializedAutoAttackType = AutoAttackType.Aggressive;
				AbilitiesLevel1.Clear();
			}
		}

		/// <summary>
		/// Single store behind all persisted values, hidden from the inspector.
		/// </summary>
		[UnityEngine.HideInInspector]
		private PersistentData m_persistentAnimalCompanionManager = new PersistentData();
		/// <summary>
		/// These properties forward straight to the store, so class code that assigns, say,
		/// m_healthRatio is writing the value that Save will persist.
		/// </summary>
		public List<GenericAbilityGameData> Abilities
		{
			get { return m_persistentAnimalCompanionManager.Abilities; }
			set { m_persistentAnimalCompanionManager.Abilities = value; }
		}
		public string AnimalName
		{
			get { return m_persistentAnimalCompanionManager.AnimalName; }
			set { m_persistentAnimalCompanionManager.AnimalName = value; }
		}
		private Vector3 m_position
		{
			get { return m_persistentAnimalCompanionManager.m_position; }
			set { m_persistentAnimalCompanionManager.m_position = value; }
		}
		private Quaternion m_rotation
		{
			get { return m_persistentAnimalCompanionManager.m_rotation; }
			set { m_persistentAnimalCompanionManager.m_rotation = value; }
		}
		private bool m_active
		{
			get { return m_persistentAnimalCompanionManager.m_active; }
			set { m_persistentAnimalCompanionManager.m_active = value; }
		}
		private System.Guid m_animalCompanionAbility
		{
			get { return m_persistentAnimalCompanionManager.m_animalCompanionAbility; }
			set { m_persistentAnimalCompanionManager.m_animalCompanionAbility = value; }
		}
		private float m_healthRatio
		{
			get { return m_persistentAnimalCompanionManager.m_healthRatio; }
			set { m_persistentAnimalCompanionManager.m_healthRatio = value; }
		}
		private bool m_isStealthed
		{
			get { return m_persistentAnimalCompanionManager.m_isStealthed; }
			set { m_persistentAnimalCompanionManager.m_isStealthed = value; }
		}
		private bool m_serializedPartyAIEnabled
		{
			get { return m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled; }
			set { m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled = value; }
		}
		private AutoAttackState m_serializedAutoAttackState
		{
			get { return m_persistentAnimalCompanionManager.m_serializedAutoAttackState; }
			set { m_persistentAnimalCompanionManager.m_serializedAutoAttackState = value; }
		}
		private AutoAttackType m_serializedAutoAttackType
		{
			get { return m_persistentAnimalCompanionManager.m_serializedAutoAttackType; }
			set { m_persistentAnimalCompanionManager.m_serializedAutoAttackType = value; }
		}
		public List<GenericAbilityGameData> AbilitiesLevel1
		{
			get { return m_persistentAnimalCompanionManager.AbilitiesLevel1; }
			set { m_persistentAnimalCompanionManager.AbilitiesLevel1 = value; }
		}

		/// <summary>
		/// Always opts in, so the save system writes this component on every save.
		/// </summary>
		public virtual bool ShouldSave()
		{
			return true;
		}

		/// <summary>
		/// Binary layout, version 8: ability count and GUIDs, name, position, rotation, active
		/// flag, summoning ability GUID, health ratio, stealth, party AI flag, auto-attack state
		/// and type, then the level 1 ability count and GUIDs.
		/// </summary>
		public virtual void Save( BinaryWriter writer )
		{
			// Lists are prefixed with their count so the loader knows how many GUIDs follow; an
			// empty list writes just a zero.
			Onyx.PersistentUtils.WriteInt( writer, m_persistentAnimalCompanionManager.Abilities.Count );
			for ( int i = 0; i < m_persistentAnimalCompanionManager.Abilities.Count; ++i )
			{
				Onyx.PersistentUtils.WriteGuid( writer, m_persistentAnimalCompanionManager.Abilities[i].ID );
			}
			// Every Load method reads these fields in exactly this order, so a reorder here needs
			// a new version and a matching loader.
			Onyx.PersistentUtils.WriteString( writer, m_persistentAnimalCompanionManager.AnimalName );
			Onyx.PersistentUtils.WriteVector3( writer, m_persistentAnimalCompanionManager.m_position );
			Onyx.PersistentUtils.WriteQuaternion( writer, m_persistentAnimalCompanionManager.m_rotation );
			Onyx.PersistentUtils.WriteBool( writer, m_persistentAnimalCompanionManager.m_active );
			Onyx.PersistentUtils.WriteGuid( writer, m_persistentAnimalCompanionManager.m_animalCompanionAbility );
			Onyx.PersistentUtils.WriteFloat( writer, m_persistentAnimalCompanionManager.m_healthRatio );
			Onyx.PersistentUtils.WriteBool( writer, m_persistentAnimalCompanionManager.m_isStealthed );
			Onyx.PersistentUtils.WriteBool( writer, m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled );
			Onyx.PersistentUtils.WriteEnum( writer, m_persistentAnimalCompanionManager.m_serializedAutoAttackState );
			Onyx.PersistentUtils.WriteEnum( writer, m_persistentAnimalCompanionManager.m_serializedAutoAttackType );
			// The level 1 list is written last, after the auto-attack type.
			Onyx.PersistentUtils.WriteInt( writer, m_persistentAnimalCompanionManager.AbilitiesLevel1.Count );
			for ( int i = 0; i < m_persistentAnimalCompanionManager.AbilitiesLevel1.Count; ++i )
			{
				Onyx.PersistentUtils.WriteGuid( writer, m_persistentAnimalCompanionManager.AbilitiesLevel1[i].ID );
			}
		}

		/// <summary>
		/// Writes the same fields as Save in the same order as named JSON members, with abilities
		/// stored as GUID strings instead of a count plus GUIDs.
		/// </summary>
		public virtual void SaveJson( StringBuilder writer )
		{
			Onyx.PersistentUtils.WriteJsonArrayBegin( writer, "Abilities" );
			for ( int i = 0; i < m_persistentAnimalCompanionManager.Abilities.Count; ++i )
			{
				// Commas go before every element except the first, so for three abilities the
				// array is id0 , id1 , id2 with no trailing comma.
				if (i != 0) {
					Onyx.PersistentUtils.WriteJsonComma( writer );
				}
				Onyx.PersistentUtils.WriteJsonArrayValue( writer, m_persistentAnimalCompanionManager.Abilities[i].ID.ToString() );
			}
			Onyx.PersistentUtils.WriteJsonArrayEnd( writer );
			// Fields are separated with a comma after each one except the last array, which ends
			// the output without a trailing comma.
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonString( writer, "AnimalName", m_persistentAnimalCompanionManager.AnimalName );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonVector3( writer, "m_position", m_persistentAnimalCompanionManager.m_position );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonQuaternion( writer, "m_rotation", m_persistentAnimalCompanionManager.m_rotation );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonBool( writer, "m_active", m_persistentAnimalCompanionManager.m_active );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonGuid( writer, "m_animalCompanionAbility", m_persistentAnimalCompanionManager.m_animalCompanionAbility );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonFloat( writer, "m_healthRatio", m_persistentAnimalCompanionManager.m_healthRatio );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonBool( writer, "m_isStealthed", m_persistentAnimalCompanionManager.m_isStealthed );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonBool( writer, "m_serializedPartyAIEnabled", m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonEnum( writer, "m_serializedAutoAttackState", m_persistentAnimalCompanionManager.m_serializedAutoAttackState );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonEnum( writer, "m_serializedAutoAttackType", m_persistentAnimalCompanionManager.m_serializedAutoAttackType );
			Onyx.PersistentUtils.WriteJsonComma( writer );
			Onyx.PersistentUtils.WriteJsonArrayBegin( writer, "AbilitiesLevel1" );
			for ( int i = 0; i < m_persistentAnimalCompanionManager.AbilitiesLevel1.Count; ++i )
			{
				if (i != 0) {
					Onyx.PersistentUtils.WriteJsonComma( writer );
				}
				Onyx.PersistentUtils.WriteJsonArrayValue( writer, m_persistentAnimalCompanionManager.AbilitiesLevel1[i].ID.ToString() );
			}
			Onyx.PersistentUtils.WriteJsonArrayEnd( writer );
		}

		/// <summary>
		/// Reads the layout selected by version into the store; the caller supplies the version the
		/// data was saved with.
		/// </summary>
		public virtual void Load( BinaryReader reader, int version )
		{
            // Stored before dispatch so PostLoad can still tell which layout was read.
            m_loadVersion = version;
            
            // Registers this object with the save manager before reading, even if reading later
            // throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

		    switch ( m_loadVersion )
			{
				case SaveVersion:
					LoadVersion8( reader );
					break;
				case 7:
					LoadVersion7( reader );
					break;
				case 6:
					LoadVersion6( reader );
					break;
				case 5:
					LoadVersion5( reader );
					break;
				case 4:
					LoadVersion4( reader );
					break;
				case 3:
					LoadVersion3( reader );
					break;
				case 2:
					LoadVersion2( reader );
					break;
				case 1:
					LoadVersion1( reader );
					break;
				// Any version outside one to eight, for example 0 or 9, is rejected with an
				// exception instead of being read with the wrong layout.
				default:
					throw new System.Exception("Invalid version number " + version + " passed into AnimalCompanionManager.");
			}
		}

		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
		}

		/// <summary>
		/// Current layout; it matches Save field for field.
		/// </summary>
		private void LoadVersion8( BinaryReader reader )
		{
			// Clearing first is needed because the loop below indexes Abilities by i, which only
			// matches the entry just added when the list started empty.
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				// Each GUID is looked up as game data; an ID that no longer resolves to
				// GenericAbilityGameData becomes null and is replaced with Empty, so the list
				// keeps exactly the saved count.
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			m_persistentAnimalCompanionManager.AnimalName = Onyx.PersistentUtils.ReadString( reader );
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
			m_persistentAnimalCompanionManager.m_healthRatio = Onyx.PersistentUtils.ReadFloat( reader );
			m_persistentAnimalCompanionManager.m_isStealthed = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_serializedAutoAttackState = (AutoAttackState)Onyx.PersistentUtils.ReadEnum( reader, typeof(AutoAttackState) );
			m_persistentAnimalCompanionManager.m_serializedAutoAttackType = (AutoAttackType)Onyx.PersistentUtils.ReadEnum( reader, typeof(AutoAttackType) );
			// Reads the level 1 list with the same null-to-Empty replacement as the main list.
			AbilitiesLevel1.Clear();
			int countAbilitiesLevel1 = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilitiesLevel1; ++i )
			{
				m_persistentAnimalCompanionManager.AbilitiesLevel1.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.AbilitiesLevel1[i] == null )
				{
					m_persistentAnimalCompanionManager.AbilitiesLevel1[i] = GenericAbilityGameData.Empty;
				}
			}
		}
		/// <summary>
		/// Version 7 has no auto-attack type, so that field keeps the Aggressive default from
		/// Clear.
		/// </summary>
		private void LoadVersion7( BinaryReader reader )
		{
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			m_persistentAnimalCompanionManager.AnimalName = Onyx.PersistentUtils.ReadString( reader );
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
			m_persistentAnimalCompanionManager.m_healthRatio = Onyx.PersistentUtils.ReadFloat( reader );
			m_persistentAnimalCompanionManager.m_isStealthed = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled = Onyx.PersistentUtils.ReadBool( reader );
			// The auto-attack state is followed directly by the level 1 list in this layout.
			m_persistentAnimalCompanionManager.m_serializedAutoAttackState = (AutoAttackState)Onyx.PersistentUtils.ReadEnum( reader, typeof(AutoAttackState) );
			AbilitiesLevel1.Clear();
			int countAbilitiesLevel1 = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilitiesLevel1; ++i )
			{
				m_persistentAnimalCompanionManager.AbilitiesLevel1.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.AbilitiesLevel1[i] == null )
				{
					m_persistentAnimalCompanionManager.AbilitiesLevel1[i] = GenericAbilityGameData.Empty;
				}
			}
		}
		/// <summary>
		/// Version 6 ends after the auto-attack state; the level 1 list and auto-attack type stay
		/// at their cleared defaults.
		/// </summary>
		private void LoadVersion6( BinaryReader reader )
		{
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			m_persistentAnimalCompanionManager.AnimalName = Onyx.PersistentUtils.ReadString( reader );
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
			m_persistentAnimalCompanionManager.m_healthRatio = Onyx.PersistentUtils.ReadFloat( reader );
			m_persistentAnimalCompanionManager.m_isStealthed = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_serializedAutoAttackState = (AutoAttackState)Onyx.PersistentUtils.ReadEnum( reader, typeof(AutoAttackState) );
		}
		/// <summary>
		/// Version 5 has no auto-attack state; PostLoad derives it from the party AI flag read last
		/// here.
		/// </summary>
		private void LoadVersion5( BinaryReader reader )
		{
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			m_persistentAnimalCompanionManager.AnimalName = Onyx.PersistentUtils.ReadString( reader );
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
			m_persistentAnimalCompanionManager.m_healthRatio = Onyx.PersistentUtils.ReadFloat( reader );
			m_persistentAnimalCompanionManager.m_isStealthed = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_serializedPartyAIEnabled = Onyx.PersistentUtils.ReadBool( reader );
		}
		/// <summary>
		/// Version 4 ends with the stealth flag, so the party AI flag and auto-attack settings keep
		/// their defaults.
		/// </summary>
		private void LoadVersion4( BinaryReader reader )
		{
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			m_persistentAnimalCompanionManager.AnimalName = Onyx.PersistentUtils.ReadString( reader );
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
			m_persistentAnimalCompanionManager.m_healthRatio = Onyx.PersistentUtils.ReadFloat( reader );
			m_persistentAnimalCompanionManager.m_isStealthed = Onyx.PersistentUtils.ReadBool( reader );
		}
		/// <summary>
		/// Version 3 has no stealth flag, so the companion is restored unstealthed.
		/// </summary>
		private void LoadVersion3( BinaryReader reader )
		{
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			m_persistentAnimalCompanionManager.AnimalName = Onyx.PersistentUtils.ReadString( reader );
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
			m_persistentAnimalCompanionManager.m_healthRatio = Onyx.PersistentUtils.ReadFloat( reader );
		}
		/// <summary>
		/// Version 2 has no AnimalName between the abilities and the position, so the name stays
		/// empty.
		/// </summary>
		private void LoadVersion2( BinaryReader reader )
		{
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			// The position follows the ability list directly in this layout.
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
			m_persistentAnimalCompanionManager.m_healthRatio = Onyx.PersistentUtils.ReadFloat( reader );
		}
		/// <summary>
		/// Oldest layout: no name and no health ratio, so the companion returns at the cleared
		/// ratio of 1, which is full health.
		/// </summary>
		private void LoadVersion1( BinaryReader reader )
		{
			m_persistentAnimalCompanionManager.Clear();
			Abilities.Clear();
			int countAbilities = Onyx.PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < countAbilities; ++i )
			{
				m_persistentAnimalCompanionManager.Abilities.Add( ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid( reader )) as GenericAbilityGameData );
				if ( m_persistentAnimalCompanionManager.Abilities[i] == null )
				{
					m_persistentAnimalCompanionManager.Abilities[i] = GenericAbilityGameData.Empty;
				}
			}
			m_persistentAnimalCompanionManager.m_position = Onyx.PersistentUtils.ReadVector3( reader );
			m_persistentAnimalCompanionManager.m_rotation = Onyx.PersistentUtils.ReadQuaternion( reader );
			m_persistentAnimalCompanionManager.m_active = Onyx.PersistentUtils.ReadBool( reader );
			m_persistentAnimalCompanionManager.m_animalCompanionAbility = Onyx.PersistentUtils.ReadGuid( reader );
		}

		// End PersistentData block.

		public GameObject AnimalCompanion;
		/// <summary>
		/// Ability that summons the companion; OnyxUpdate respawns the companion while it is
		/// active.
		/// </summary>
		public GenericAbility AnimalCompanionAbility;

		/// <summary>
		/// Owner's stats, cached in CacheComponents; Init and RemoveAnimalCompanion dereference it,
		/// so CacheComponents must run before either.
		/// </summary>
		private CharacterStats m_ownerStats;
		
		/// <summary>
		/// Set by PostLoad and consumed by the next respawn, so only the first companion after a
		/// load is placed at the saved transform.
		/// </summary>
		private bool m_useSavedPosition = false;
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
			
			m_ownerStats = GetComponent<CharacterStats>();
		}

		/// <summary>
		/// Binds a newly summoned companion: records it and its ability, names the summon, levels
		/// it to the owner, and adds the stored progression abilities it lacks.
		/// </summary>
		public void Init(GameObject animalCompanion, GenericAbility ability)
		{
			AnimalCompanion = animalCompanion;
			// Only when no ability was bound yet are the owner's party auto-attack settings copied
			// in, later pushed onto the companion by InitAISettings; rebinding keeps the settings
			// already stored.
			if (AnimalCompanionAbility == null)
			{
				PartyMemberData partyData = PartyManager.Instance.GetPartyMemberData(this.gameObject);
				if (partyData != null)
				{
					m_serializedAutoAttackState = partyData.AutoAttackSettings.EnabledState;
					m_serializedAutoAttackType = partyData.AutoAttackSettings.SettingsAutoAttackType;
				}
			}
			// The creature name on a summon attack is set from AnimalName here, as it is before
			// each respawn.
			AnimalCompanionAbility = ability;
			AttackSummon attackSummon = AnimalCompanionAbility.Attack as AttackSummon;
			if (attackSummon != null)
			{
				attackSummon.CreatureName = AnimalName;
			}
			
			// Matches the companion's level to the owner's, for example an owner at level 6 gives
			// a level 6 companion.
			CharacterStats stats = animalCompanion.GetComponent <CharacterStats> ();
			stats.LevelUpToLevel(m_ownerStats.Level);
			
			//Add Animal Companion Abilities
			for (int i = 0; i < Abilities.Count; ++i)
			{
				// Abilities the companion already has are skipped, so calling Init again does not
				// add them twice.
				if (stats.HasAbility(Abilities[i]) == false)
				{
					GenericAbility ab = stats.AbilityList.AddAbility(Abilities[i], AbilitySource.Progression);
					if (ab != null)
					{
						ab.m_characterLevelAdded = IHasCharacterClassesUtility.GetCharacterLevel(stats);
					}
				}
			}
		}

		/// <summary>
		/// Copies the stored auto-attack state and type onto the companion's party entry; does
		/// nothing if there is no party manager or the companion has no party entry.
		/// </summary>
		public void InitAISettings()
		{
			if (PartyManager.Instance)
			{
				PartyMemberData partyData = PartyManager.Instance.GetPartyMemberData(AnimalCompanion);
				if (partyData != null)
				{
					partyData.AutoAttackSettings.EnabledState = m_serializedAutoAttackState;
					partyData.AutoAttackSettings.SettingsAutoAttackType = m_serializedAutoAttackType;
				}
			}
		}
		
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
		}

		/// <summary>
		/// Ignores any object other than the current companion, so stale calls for an older
		/// companion change nothing.
		/// </summary>
		public void RemoveAnimalCompanion(GameObject animalCompanion)
		{
			if (animalCompanion != AnimalCompanion)
				return;
			
			AnimalCompanion = null;
			
			// Resets health and stealth so the next respawn starts at full health and unstealthed.
			m_healthRatio = 1f;
			m_isStealthed = false;

			// The companion's auto-attack settings are read before RemoveFromParty so they are
			// kept for the next companion.
			if (m_ownerStats.IsPartyMember && PartyManager.Instance != null)
			{
				PartyMemberData partyData = PartyManager.Instance.GetPartyMemberData(animalCompanion);
				if (partyData != null)
				{
					m_serializedAutoAttackState = partyData.AutoAttackSettings.EnabledState;
					m_serializedAutoAttackType = partyData.AutoAttackSettings.SettingsAutoAttackType;
				}
				PartyManager.Instance.RemoveFromParty( animalCompanion );
			}

			// Also detaches the companion from the owner's AI controller when the owner has one.
			AIController aiController = this.GetComponent<AIController>();
			if (aiController)
			{
				aiController.RemoveChildSummon(animalCompanion);
			}
		}

		/// <summary>
		/// Always records the ability in Abilities, duplicates included, so Init can apply it to a
		/// later companion; returns the added ability only when a companion exists, otherwise null.
		/// </summary>
		public GenericAbility AddAbility( GenericAbilityGameData abilityData, AbilitySource source )
		{
			Abilities.Add(abilityData);
			
			if ( AnimalCompanion != null )
			{
				AbilityList animalCompanionAbilityList = AnimalCompanion.GetComponent<AbilityList>();
				CharacterStats AnimalCompanionStats = AnimalCompanion.GetComponent<CharacterStats>();

				// The ability is tagged with the companion's character level at the time it is
				// added.
				GenericAbility ab = animalCompanionAbilityList.AddAbility( abilityData, source );
				if (ab != null)
				{
					ab.m_characterLevelAdded = IHasCharacterClassesUtility.GetCharacterLevel(AnimalCompanionStats);
				}
				return ab;
			}
			return null;
		}
		
		/// <summary>
		/// Removes the ability from the live companion if one exists and the first matching entry
		/// from Abilities; the result is always true.
		/// </summary>
		public bool RemoveAbility( GenericAbilityGameData ability )
		{
			if ( AnimalCompanion != null )
			{
				AbilityList animalCompanionAbilityList = AnimalCompanion.GetComponent<AbilityList>();
				animalCompanionAbilityList.RemoveAbility( ability );
			}
			Abilities.Remove(ability);
			return true;
		}

		/// <summary>
		/// Strips every Progression-sourced ability from the live companion and empties the stored
		/// list; abilities from other sources stay.
		/// </summary>
		public void ClearAllProgressionAbilities()
		{
			if ( AnimalCompanion != null )
			{
				AbilityList animalCompanionAbilityList = AnimalCompanion.GetComponent<AbilityList>();
				// After each removal the index is clamped to the current last element, so if the
				// list shrank the next index is still in range; with five entries, removing index
				// 4 leaves four and the next index is min(3, 3) = 3.
				for ( int i = animalCompanionAbilityList.Abilities.Count - 1; i >= 0; i = Mathf.Min( animalCompanionAbilityList.Abilities.Count - 1, i - 1 ) )
				{
					GenericAbility ability = animalCompanionAbilityList.Abilities[i];
					if ( ability.Source != AbilitySource.Progression )
					{
						continue;
					}
					animalCompanionAbilityList.Remove( ability );
				}
			}
			Abilities.Clear();
		}

		/// <summary>
		/// Searches from the end of the companion's ability list, so the most recently added
		/// ability of type T wins; returns null without a companion or ability list.
		/// </summary>
		public T FindAbilityByType<T>() where T : GenericAbility
		{
			if (AnimalCompanion != null)
			{
				AbilityList animalCompanionAbilityList = AnimalCompanion.GetComponent<AbilityList>();
				if (animalCompanionAbilityList != null)
				{
					for (int i = animalCompanionAbilityList.Abilities.Count - 1; i >= 0; --i)
					{
						T ability = animalCompanionAbilityList.Abilities[i] as T;
						if (ability != null)
						{
							return ability;
						}
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Respawns whenever the summoning ability is active and no companion object exists, such
		/// as after a load or after the companion was removed.
		/// </summary>
		protected override void OnyxUpdate()
		{
			if (AnimalCompanionAbility != null && AnimalCompanionAbility.IsActive && AnimalCompanion == null)
			{
				RespawnAnimalCompanion();
			}
		}

		/// <summary>
		/// Resolves the summon attack on the owner right away, then restores saved state onto
		/// whatever companion that produced.
		/// </summary>
		private void RespawnAnimalCompanion()
		{
			AttackSummon attackSummon = AnimalCompanionAbility.Attack as AttackSummon;
			if (attackSummon != null)
			{
				attackSummon.CreatureName = AnimalName;
			}
			// The companion field is only set if resolving the summon assigned one, so it is
			// checked again below.
			AnimalCompanionAbility.Attack.ResolveImmediately(gameObject);

			if (AnimalCompanion != null)
			{
				// The saved transform is applied once and the flag is cleared, so later respawns
				// appear wherever the summon places them.
				if (m_useSavedPosition)
				{
					AnimalCompanion.transform.position = m_position;
					AnimalCompanion.transform.rotation = m_rotation;
					m_useSavedPosition = false;
				}
				
				Health health = AnimalCompanion.GetComponent<Health>();
				if (health)
				{
					health.ResetCachedStats();
					// Cached stats are reset first so the maximum is current; a ratio of 0.5 with
					// a maximum of 80 gives 40 health.
					health.SetCurrentHealth(m_healthRatio * health.GetMaxHealth());
				}
				
				// Reapplies the stored auto-attack settings and stealth state to the new
				// companion.
				InitAISettings();
				Stealth.SetInStealthMode(AnimalCompanion, m_isStealthed, false);
			}
		}

		/// <summary>
		/// Only Progression-sourced abilities are recorded as level 1 abilities.
		/// </summary>
		public void TrackLevel1Ability(GenericAbility ability)
		{
			if (ability.Source == AbilitySource.Progression)
			{
				AbilitiesLevel1.Add(ability.GenericAbilityData);
			}
		}

		/// <summary>
		/// Replaces the stored abilities with the level 1 list; the live companion's ability list
		/// is not touched here.
		/// </summary>
		public void ResetAbilitiesToLevel1()
		{
			Abilities.Clear();
			Abilities.AddRange(AbilitiesLevel1);
		}

		/// <summary>
		/// Copies live companion state into the store before saving; without a companion the
		/// previously stored values are kept, such as those reset in RemoveAnimalCompanion.
		/// </summary>
		public void PreSave()
		{
			if (AnimalCompanion != null)
			{
				m_position = AnimalCompanion.transform.position;
				m_rotation = AnimalCompanion.transform.rotation;
				// Assumes the summoning ability is set whenever a companion exists, since its ID
				// is read without a null check.
				m_animalCompanionAbility = AnimalCompanionAbility.GetUniqueID();
				Health health = AnimalCompanion.GetComponent<Health>();
				if (health)
				{
					m_healthRatio = health.CurrentHealthRatio;
				}
				m_isStealthed = Stealth.IsInStealthMode(AnimalCompanion, false);

				// If a party manager exists but the companion has no party entry, the auto-attack
				// settings fall back to Off and Aggressive.
				if (PartyManager.Instance)
				{
					PartyMemberData partyData = PartyManager.Instance.GetPartyMemberData(AnimalCompanion);
					if (partyData != null)
					{
						m_serializedAutoAttackState = partyData.AutoAttackSettings.EnabledState;
						m_serializedAutoAttackType = partyData.AutoAttackSettings.SettingsAutoAttackType;
					}
					else
					{
						m_serializedAutoAttackState = AutoAttackState.Off;
						m_serializedAutoAttackType = AutoAttackType.Aggressive;
					}
				}
			}
		}

		/// <summary>
		/// Runs after Load: migrates older saves, finds the summoning ability by its saved ID, and
		/// decides whether the next respawn uses the saved position.
		/// </summary>
		public void PostLoad()
		{
			// Versions before 6 store no auto-attack state, so an enabled party AI flag is turned
			// into AutoAttackState.On.
			if (m_loadVersion < 6 && m_serializedPartyAIEnabled)
			{
				m_serializedAutoAttackState = AutoAttackState.On;
			}

			AnimalCompanionAbility = OnyxObject.FindObjectByID( m_animalCompanionAbility ) as GenericAbility;
			// The saved position is used only while a load is in progress and the current map is
			// neither a sea map nor the world map.
			if (AnimalCompanionAbility != null && GameState.IsLoading && GameState.Instance.CurrentMap.IsSeaMap == false && GameState.Instance.CurrentMap.IsWorldMap() == false)
			{
				m_useSavedPosition = true;
			}
		}
	}

	
}
