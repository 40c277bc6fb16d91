/*
 * A GenericAbility that adds nothing of its own beyond its type ID and versioned persistence; all
 * other behaviour comes from the base class. Save writes the base save version ahead of the base
 * data, and loading reads that number back to pass to base.Load.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

using Onyx;

namespace Game
{
	[Serializable]
	public class Carnage : GenericAbility
	{
		/// <summary>
		/// The serialized instance.
		/// </summary>
		public static readonly Guid TypeID = new Guid("b5280736-b573-47b0-bfff-a02214d7a98d");

		public const int SaveVersion = 1;
		
		/// <summary>
		/// The version of this object that was read when Load() was last called.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;

		public Carnage()
		{
		}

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

		/// <summary>
		/// Only version 1 is accepted; any other value throws before any data is read.
		/// </summary>
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into Carnage.");
			}
		}
		
		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
		}
		
		/// <summary>
		/// The number read first is the one Save wrote from base.GetSaveVersion, and it is handed
		/// to base.Load as the version of the base data.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			int baseDataSize = PersistentUtils.ReadInt(reader);
			base.Load(reader, baseDataSize);
		}
		
		[Serializable]
		private class PersistentData
		{
		}
	}
}
