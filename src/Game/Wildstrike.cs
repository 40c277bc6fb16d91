/*
 * Adds a restriction to a generic ability: it applies only when the owner's equipment is locked.
 * Saving nests the base ability's data behind its own version number.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
	[System.Serializable]
	public class Wildstrike : GenericAbility
	{
		public const int SaveVersion = 1;

		[NonSerialized]
		private int m_loadVersion = 0;

		public Wildstrike()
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

		public override void Save(System.IO.BinaryWriter writer)
		{
			// The base class's save version is written first so LoadVersion1 can pass it to
			// base.Load and both formats can change independently.
			Onyx.PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(System.Text.StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(System.IO.BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 1:
				{
					LoadVersion1(reader);
					break;
				}
				default:
				{
					throw new Exception("Invalid version number " + version + " passed into Wildstrike.");
				}
			}
		}

		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			// Nothing to do here.
		}

		private void LoadVersion1(System.IO.BinaryReader reader)
		{
			int genericAbilitySaveVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, genericAbilitySaveVersion);
		}
		
		protected override bool CanApply()
		{
			// Both the base checks and the equipment lock must hold.
			return base.CanApply() && OwnerStats.IsEquipmentLocked;
		}

		[Serializable]
		private class PersistentData
		{
		}

		public static readonly Guid TypeID = new Guid("20e36acb-d3c8-4bce-bdcc-eb501e33811c");
	}
}
