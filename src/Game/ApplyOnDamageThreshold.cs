/*
 * Casts this ability automatically at the victim whenever a hit's final adjusted damage reaches
 * the threshold in the ability's game data, then lets the base ability handle the event. Saving
 * adds only a version number in front of the base data, and loading hands that number back to the
 * base loader.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class ApplyOnDamageThreshold : GenericAbility
	{
		#region Type Metadata
		public static readonly Guid TypeID = new Guid("743d7611-61ad-4d25-add1-47b2c7c90173");
		public override Guid GetTypeID()
		{
			return TypeID;
		}
		#endregion

		#region Save and Load
		[NonSerialized]
		private int m_loadVersion;
		public const int SaveVersion = 1;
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

		[Serializable]
		private class PersistentData
		{
		}

		public override void Load(BinaryReader reader, Int32 version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into ApplyOnDamageThreshold.");
			}
		}
		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		private void LoadVersion1(BinaryReader reader)
		{
			Int32 idToLoadMeFrom = PersistentUtils.ReadInt(reader);
			base.Load(reader, idToLoadMeFrom);
		}
		#endregion
		public ApplyOnDamageThresholdAbilityGameData ApplyOnDamageThresholdAbilityData
		{
			get
			{
				// The as cast gives null unless GenericAbilityData is an
				// ApplyOnDamageThresholdAbilityGameData, so HandleStatsOnDamageFinal needs game
				// data of that type.
				return this.GenericAbilityData as ApplyOnDamageThresholdAbilityGameData;
			}
		}

		protected override void HandleStatsOnDamageFinal(GameObject source, CombatEventArgs args)
		{
			// The comparison is inclusive: with a threshold of 10, a hit of exactly 10 triggers
			// the cast and a hit of 9 does not.
			if (args.Damage.FinalAdjustedDamage >= this.ApplyOnDamageThresholdAbilityData.Threshold)
			{
				CastAutomatically(args.Victim, args.Damage.Attack);
			}

			// The base handler runs whether or not the cast happened.
			base.HandleStatsOnDamageFinal(source, args);
		}

		protected override bool OverrideEffectApplication
		{
			get { return true; }
		}

	}
}
