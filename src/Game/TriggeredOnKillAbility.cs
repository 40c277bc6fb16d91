/*
 * Defines an ability that fires when its owner kills a foe, casting on the owner with the attack
 * carried in the kill's damage info. Activation is reported directly and the normal activation
 * messages are suppressed. Saving stores the base ability's data behind the base save version.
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
	public class TriggeredOnKillAbility : GenericAbility
	{
		public readonly static new Guid TypeID = new Guid("8d157acb-1864-4005-98ed-435a8da4ed8e");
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
		/// Only version 1 is accepted and any other value throws. LoadVersion1 then reads the inner
		/// base version that Save wrote.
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
					throw new Exception("Invalid version number " + version + " passed into TriggeredOnKillAbility.");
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
		/// This override casts on every kill and applies no readiness or recovery test.
		/// </summary>
		protected override void HandleStatsOnKill(GameObject myObject, CombatEventArgs args)
		{
			ReportActivation(true);
			CastAutomatically(Owner, args.Damage.Attack);
		}

		protected override bool ShowNormalActivationMessages()
		{
			return false;
		}

		protected override bool OverrideEffectApplication { get { return true; } }
	}
}
