/*
 * A ship inventory of consumables (food or drink) used up in order: the crew eat and drink from the
 * first slot (BaseInventory.PopFirstItem), so the order of the slots is the order of use. No limit.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	[Serializable]
	public class ShipConsumableQueueInventory : BaseInventory
	{
		public const int SaveVersion = 1;
		public static readonly Guid TypeID = new Guid("e81bae6a-3f69-408d-b5bc-9b1f8cbd3837");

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
					throw new Exception("Invalid version number " + version + " passed into ShipConsumableQueueInventory.");
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		public override bool InfiniteStacking
		{
			get { return true; }
		}

		public override OnyxInt GetMaxItems()
		{
			return OnyxInt.PositiveInfinity;
		}
	}
}
