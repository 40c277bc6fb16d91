/*
 * Inventory for ship upgrade items with no item cap and unlimited stacking. It saves and loads by
 * handing off to BaseInventory behind its own version check. Save and Load must stay in step: Save
 * writes the base class's save version ahead of the base data, and LoadVersion1 reads that int
 * back and passes it to base.Load.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using Game.GameData;

namespace Game
{
	[System.Serializable]
	public class ShipUpgradeInventory : BaseInventory
	{
		public const int SaveVersion = 1;
		public readonly static Guid TypeID = new Guid("b4d5a881-2eaa-4e47-a222-4f3a552c9fa7");
		
		// Non-initialized fields
		[System.NonSerialized]
		private int m_loadVersion;

		// Constructors
		public ShipUpgradeInventory() : base()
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
			// base.GetSaveVersion() is a non-virtual call, so this is BaseInventory's own version
			// and not the overridden SaveVersion; LoadVersion1 reads it back so base.Load can
			// branch on the base format.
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
		
			// Only version 1 is accepted; any other value throws before anything is read from the
			// stream.
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version + " passed into ShipUpgradeInventory.");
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

		// Public Inherited Properties
		public override bool InfiniteStacking
		{
			get { return true; }
		}
		
		public override OnyxInt GetMaxItems()
		{
			return OnyxInt.PositiveInfinity;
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
