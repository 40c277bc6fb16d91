/*
 * Item whose game data describes a ship upgrade. It saves and loads through the Item base behind a
 * version check, checks its data type at initialization, and works out which ammo a cannon upgrade
 * may load. Save writes Item's save version before the base data, and LoadVersion1 reads it back
 * for base.Load, so the two must change together. ValidateAmmoType reads the cannon component from
 * the item data and returns either an allowed ammo type or ShipDuelAmmoTypeGameData.Empty.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using UnityEngine;
using Onyx;
using Game.GameData;


namespace Game
{
	[System.Serializable]
	public class ShipUpgradeItem : Item
	{
		public const int SaveVersion = 1;
		public readonly static Guid TypeID = new Guid("bebe330a-5b0f-4d2a-b011-4dd1035a008d");
		
		// Non-initialized fields
		[System.NonSerialized]
		private int m_loadVersion;

		// Constructors
		public ShipUpgradeItem() : base()
		{
		}
	
		#region IPersistentData Members
	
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
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}
        
        public override void SaveJson(StringBuilder writer)
        {
        	// Has a base class with a SaveJson method.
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
					throw new Exception("Invalid version number " + version + " passed into ShipUpgradeItem.");
			}
		}
        
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }
        
        private void LoadVersion1(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
		}
        #endregion

		// Public Properties
		public ShipUpgradeGameData ShipUpgradeData
		{
			// This is a direct cast, so it throws InvalidCastException when ItemData is some other
			// type; Initialize is where mismatched data is detected.
			get	{ return (ShipUpgradeGameData)ItemData; }
		}
		
		// Public Methods
		public override void Initialize()
		{
			// On the mismatch path base.Initialize is not called, and Reallocate runs instead.
			if (!(ItemData is ShipUpgradeGameData))
			{
				Debug.LogWarning("ShipUpgradeItem '" + ItemData.DebugName + "' does not have ShipUpgrade gamedata. Reallocating.");
				
				Reallocate();
			}
			else
			{
				base.Initialize();
			}
		}
		
		public ShipDuelAmmoTypeGameData ValidateAmmoType(ShipDuelAmmoTypeGameData ammoType)
		{
			ShipUpgradeCannonComponent cannonComponent = ItemData.GetComponent<ShipUpgradeCannonComponent>();
			if (cannonComponent == null)
			{
				return ShipDuelAmmoTypeGameData.Empty;
			}
			
			if (ammoType != null)
			{
				// && binds tighter than ||. The requested type passes if it is standard and
				// standard ammo is allowed, or if it is listed as special whatever the standard
				// flag says.
				if (cannonComponent.AllowStandardAmmoTypes && ammoType.IsStandard ||
					cannonComponent.SpecialAmmoTypes.Contains(ammoType))
				{
					return ammoType;
				}
			}
			
			// When the request is null or rejected, the fallback order is the first standard type,
			// then the first special type, then Empty. For example, a cannon that disallows
			// standard ammo and lists two specials returns the first special.
			if (cannonComponent.AllowStandardAmmoTypes)
			{
				return ShipDuelManager.StandardAmmoTypes[0];  // Default standard ammo type.
			}

			if (cannonComponent.SpecialAmmoTypes.Count > 0)
			{
				return cannonComponent.SpecialAmmoTypes[0];
			}
			
			return ShipDuelAmmoTypeGameData.Empty;
		}

		// Persistent Data
		[System.Serializable]
		private class PersistentData
		{
			public PersistentData()
			{
			}
		}
	}
}
