/*
 * Buffs an attacker each time one of its attacks deals damage that is not a miss. It overrides the
 * damage hook of GenericAbility to apply its status effects to the attacker, and it adds no saved
 * state of its own, so its persistence only wraps the base data with a version number.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

using Onyx;

namespace Game
{
	/// <summary>
	/// An ability that will buff the attacker whenever they land a hit.
	/// </summary>
	[Serializable]
	public class BorrowedInstinct : GenericAbility
	{
		/// <summary>
		/// The serialized instance.
		/// </summary>
		public static readonly Guid TypeID = new Guid("6fe93e5f-4643-4477-b438-b0685f85bc07");

		public const int SaveVersion = 1;
		
		/// <summary>
		/// The version of this object that was read when Load() was last called.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;

		public BorrowedInstinct()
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
		
		/// <summary>
		/// Writes the base save version first; LoadVersion1 reads that number back and passes it to
		/// base.Load.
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

		/// <summary>
		/// Only version 1 is accepted; any other value throws before the base data is read.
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
					throw new Exception("Invalid version number " + version + " passed into BorrowedInstinct.");
			}
		}
		
		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
		}
		
		private void LoadVersion1(BinaryReader reader)
		{
			int baseDataSize = PersistentUtils.ReadInt(reader);
			base.Load(reader, baseDataSize);
		}
		
		[Serializable]
		private class PersistentData
		{
		}

		/// <summary>
		/// Skips misses and events with no attacker, so the effects go only to a present attacker
		/// on a landed hit.
		/// </summary>
		protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
		{
			if (args.Attacker != null && !args.Damage.IsMiss)
			{
				ApplyStatusEffectsTo(args.Attacker);
			}
		}

		protected override bool OverrideEffectApplication { get { return true; } }
	}
}
