/*
 * Weapon type specialization.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	[Serializable]
	public class WeaponTypeSpecialization : GenericAbility
	{
		public static new readonly Guid TypeID = new Guid("5f5ac112-713d-476c-9b21-6d86b921be8d");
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
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into WeaponTypeSpecialization.");
			}
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}
	}
}
