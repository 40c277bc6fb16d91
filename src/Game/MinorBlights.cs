/*
 * Minor blights.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	/// <summary>
	/// Saves and loads a GenericAbility under its own save version, 1. The binary form is wrapped
	/// around the base class's data.
	/// </summary>
	[Serializable]
	public class MinorBlights : GenericAbility
	{
		public static new readonly Guid TypeID = new Guid("9a1684dc-e623-41f7-b304-bed85b4f32fc");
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
			// Writes the base class's version ahead of the base data, so Load can hand it back to
			// the base.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into MinorBlights.");
			}
			// After the own version is checked, the next int is the base version written by Save.
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}
	}
}
