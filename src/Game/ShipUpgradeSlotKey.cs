/*
 * Value-type key that names an upgrade slot by slot type and index, used for equality and hashing
 * and saved as two raw fields. Both properties read and write through the nested PersistentData
 * struct. Save, LoadVersion1 and SaveJson handle that struct in the order Type then Index. The
 * binary form stores no version of its own, so the version comes in through Load's argument. Load
 * registers the key with SaveLoadManager before reading.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
	[System.Serializable]
	public struct ShipUpgradeSlotKey : IPersistentData, IPersistentDataJson, IEquatable<ShipUpgradeSlotKey>
	{
		public const int SaveVersion = 1;
		public readonly static Guid TypeID = new Guid("213fda55-9f28-468c-bc8c-0bf8c507f6ac");
		public readonly static ShipUpgradeSlotKey Invalid = new ShipUpgradeSlotKey(ShipUpgradeSlotType.None, -1);

		// Non-initialized fields
		[System.NonSerialized]
		private int m_loadVersion;

		// Constructors
		public ShipUpgradeSlotKey(ShipUpgradeSlotType type) : this()
		{
			// this() zero-initializes every field first, which a struct needs before the members
			// of its nested struct can be assigned one by one; the one-argument form uses index 0.
			this.m_persistentShipUpgradeSlotKey.Type = type;
			this.m_persistentShipUpgradeSlotKey.Index = 0;
			m_loadVersion = 0;
		}
		
		public ShipUpgradeSlotKey(ShipUpgradeSlotType type, int index) : this()
		{
            this.m_persistentShipUpgradeSlotKey.Type = type;
			this.m_persistentShipUpgradeSlotKey.Index = index;
			m_loadVersion = 0;
		}

		#region IPersistentData Members
	
		public Guid GetTypeID()
		{
			return TypeID;
		}

		public int GetSaveVersion()
		{
			return SaveVersion;
		}

		[HideInInspector]
		private PersistentData m_persistentShipUpgradeSlotKey; // Load state.
		
		// Public Properties
		public bool IsValid { get { return Type != ShipUpgradeSlotType.None && Index >= 0; } }

		public ShipUpgradeSlotType Type
		{
		    get { return m_persistentShipUpgradeSlotKey.Type; }
		    set { m_persistentShipUpgradeSlotKey.Type = value; }
		}
		
		public int Index
		{
		    get { return m_persistentShipUpgradeSlotKey.Index; }
		    set { m_persistentShipUpgradeSlotKey.Index = value; }
		}
		
		public void PreSave()
		{
		}

		public void PostLoad()
		{
		}
		
		public bool ShouldSave()
		{
			return true;
		}
		
		public void Save(BinaryWriter writer)
		{
			// The field order here must match LoadVersion1: the enum first, then the int index.
			PersistentUtils.WriteEnum(writer, m_persistentShipUpgradeSlotKey.Type);
			PersistentUtils.WriteInt(writer, m_persistentShipUpgradeSlotKey.Index);
		}
        
        public void SaveJson(StringBuilder writer)
        {
        	PersistentUtils.WriteJsonEnum(writer, "Type", m_persistentShipUpgradeSlotKey.Type);
            PersistentUtils.WriteJsonComma(writer);
        	PersistentUtils.WriteJsonInt(writer, "Index", m_persistentShipUpgradeSlotKey.Index);
        }

		public void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
		
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version + " passed into ShipUpgradeSlotKey.");
			}
		}
        
        public void LoadJson(JsonTextReader jsonReader)
        {
        	SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }
        
        private void LoadVersion1(BinaryReader reader)
		{
			m_persistentShipUpgradeSlotKey.Type = (ShipUpgradeSlotType)PersistentUtils.ReadEnum(reader, typeof(ShipUpgradeSlotType));
			m_persistentShipUpgradeSlotKey.Index = PersistentUtils.ReadInt(reader);
		}
        #endregion

		// Public Properties
		public bool IsInvalid
		{
			// This checks only the type. A key with a real type but a negative index, such as -1,
			// is neither IsValid nor IsInvalid.
			get { return Type == ShipUpgradeSlotType.None; }
		}
		
		// Public Methods

		public override bool Equals(System.Object obj)
		{
			// The is test makes null, or an object of any other type, compare unequal instead of
			// throwing.
			return (obj is ShipUpgradeSlotKey) && Equals((ShipUpgradeSlotKey)obj);
		}
		
		public static bool operator ==(ShipUpgradeSlotKey a, ShipUpgradeSlotKey b) { return  a.Equals(b); }
		public static bool operator !=(ShipUpgradeSlotKey a, ShipUpgradeSlotKey b) { return !a.Equals(b); }
		
		public override int GetHashCode()
		{
			// Equal keys give equal hashes because both fields feed in. For example, a type with
			// underlying value 2 at index 3 hashes to 2 + 39 = 41. Different keys can collide,
			// such as value 13 at index 0 and value 0 at index 1.
			return (int)Type + (Index * 13);
		}
		
		public override string ToString()
		{
			return Type + " (" + Index + ")";
		}

		public bool Equals(ShipUpgradeSlotKey other)
		{
			return (other.Type == Type) && (other.Index == Index);
		}

		// Persistent Data
        
		[Serializable]
		private struct PersistentData
		{
		    [System.NonSerialized]
			public ShipUpgradeSlotType Type;
			[System.NonSerialized]
			public int Index;
		};
	}
}
