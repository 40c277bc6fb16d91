/*
 * The ship crew the player has hired but not assigned to a ship: one slot per crew member, no limit.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	[Serializable]
	public class ShipCrewInventory : BaseInventory
	{
		/// <summary>
		/// Load accepts only this version; any other throws.
		/// </summary>
		public const int SaveVersion = 1;
		public static readonly Guid TypeID = new Guid("e87fb80e-c487-47ae-ad45-eff8c7a6f539");

		[NonSerialized]
		private int m_loadVersion;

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
			// The base inventory's own save version goes first, so Load can read it back and hand
			// it to base.Load; the version passed to Load is this class's, which must be 1.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 1:
					base.Load(reader, PersistentUtils.ReadInt(reader));
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into ShipCrewInventory.");
			}
		}

		/// <summary>
		/// Nothing is read from JSON; only the binary Load restores the contents.
		/// </summary>
		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// PositiveInfinity puts no cap on the number of slots.
		/// </summary>
		public override OnyxInt GetMaxItems()
		{
			return OnyxInt.PositiveInfinity;
		}
	}
}
