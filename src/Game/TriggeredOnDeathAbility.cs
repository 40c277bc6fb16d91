/*
 * Defines an ability that fires when its owner dies and casts at the owner's position. It reports
 * its own activation, suppresses the normal activation messages, and saves only the base ability's
 * data, prefixed with the base save version.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	[Serializable]
	public class TriggeredOnDeathAbility : GenericAbility
	{
		public readonly static new Guid TypeID = new Guid("233e73a5-e3e2-471a-b4d9-fe082f77e2c6");
		public const int SaveVersion = 1;
		[NonSerialized] private int m_loadVersion;
		#region IValueComponent
		public override Guid GetTypeID()
		{
			return TypeID;
		}
		#endregion // IValueComponent
		#region IPersistentData
		public override int GetSaveVersion()
		{
			return SaveVersion;
		}
		/// <summary>
		/// The base save version goes first, and LoadVersion1 reads it back and passes it to
		/// base.Load, so the write order and read order must match.
		/// </summary>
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
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into TriggeredOnDeathAbility.");
			}
		}
		public override void LoadJson(JsonTextReader jsonReader)
		{
		}
		private void LoadVersion1(BinaryReader reader)
		{
			var version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
		}
		#endregion // IPersistentData
		[Serializable]
		private class PersistentData
		{
		}

		/// <summary>
		/// Reports the activation and casts at the owner's position before passing the event on to
		/// the base handler.
		/// </summary>
		protected override void HandleOnDeath(GameObject myObject, CombatEventArgs args)
		{
			ReportActivation(true);
			CastImmediately(Owner.transform.position);

			base.HandleOnDeath(myObject, args);
		}

		protected override bool ShowNormalActivationMessages()
		{
			return false;
		}

		protected override bool OverrideEffectApplication { get { return true; } }
	}
}
