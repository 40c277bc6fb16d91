/*
 * Opportunist.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	/// <summary>
	/// A GenericAbility that adds only its own persistence identity: a type ID and save version 1.
	/// Save writes the base class's save version ahead of the base data, and Load reads that number
	/// back to pass to base.Load.
	/// </summary>
	[Serializable]
	public class Opportunist : GenericAbility
	{
		public static new readonly Guid TypeID = new Guid("d3c51968-5a02-4215-835b-74b2c4e22180");
		public const int SaveVersion = 1;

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
			// Any version other than 1 stops the load with an exception before anything is read.
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into Opportunist.");
			}
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}
	}
}
