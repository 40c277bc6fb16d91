using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using UnityEngine;

using Onyx;

namespace Game
{
	/// <summary>
	/// An ability that will attempt to trigger after defeating a certain number of enemies.
	/// </summary>
	[Serializable]
	public class Bloodlust : GenericAbility
	{
		/// <summary>
		/// The serialized instance.
		/// </summary>
		public static readonly Guid TypeID = new Guid("5947b7d2-00a4-4438-a913-fd69b5f672a1");

		public const int SaveVersion = 1;
		
		/// <summary>
		/// The version of this object that was read when Load() was last called.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;
		private int m_deathCounter;
		
		public Bloodlust()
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

		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into Bloodlust.");
			}
		}
		
		public override void LoadJson(JsonTextReader jsonReader)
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

		public BloodlustAbilityGameData BloodlustGameData
		{
			get { return GenericAbilityData as BloodlustAbilityGameData; }
		}

		protected override void HandleStatsOnKill(GameObject myObject, CombatEventArgs args)
		{
			// if there's already an instance of the status effect caused by this we should not count any further kills
			if (OwnerStats.StatusEffectManager.HasStatusEffectByOrigin(this))
			{
				return;
			}

			m_deathCounter++;

			if (m_deathCounter >= BloodlustGameData.NumberOfKills)
			{
				ApplyStatusEffects();

				m_deathCounter = 0;
			}
		}

		protected override bool OverrideEffectApplication { get { return true; } }
	}
}
