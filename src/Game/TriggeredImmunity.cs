/*
 * Defines an ability that casts itself when a single hit takes a large enough share of its owner's
 * maximum health. OnDamaged events pass readiness checks before the damage-to-max-health ratio is
 * compared with the threshold in TriggeredImmunityAbilityGameData. Persistence stores only the
 * base ability's data, prefixed with the base save version.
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
	public class TriggeredImmunity : GenericAbility
	{
		public readonly static new Guid TypeID = new Guid("40ebea71-59e0-41d7-954b-bf77a416a8ad");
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
		/// Writes the base class's save version ahead of the base data, and LoadVersion1 reads them
		/// back in the same order, so the two methods must change together.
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
					throw new Exception("Invalid version number " + version + " passed into TriggeredImmunity.");
			}
		}
		public override void LoadJson(JsonTextReader jsonReader)
		{
		}
		/// <summary>
		/// The outer version chose this method. The inner version read here versions the
		/// GenericAbility data and is what base.Load receives.
		/// </summary>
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

		public Game.GameData.TriggeredImmunityAbilityGameData TriggeredImmunityData
		{
			get { return GenericAbilityData as Game.GameData.TriggeredImmunityAbilityGameData; }
		}

		public override bool TriggeredAutomatically { get { return true; } }

		public override void HandleOnDamaged(GameObject myObject, CombatEventArgs args)
		{
			// Fires only when the ability is inactive, ready apart from recovery, and applicable,
			// and the owner has health data to divide by.
			if (Active == false &&
				ReadyIgnoreRecovery == true &&
				CanApply() == true &&
				OwnerHealth != null)
			{
				DamageInfo damage = args.Damage;
				if (damage != null)
				{
					if (damage.FinalAdjustedDamage / OwnerHealth.MaxHealth >= TriggeredImmunityData.EnduranceTrigger)
					{
						CastAutomatically(Owner, damage.Attack);
					}
				}
			}
		}
	}
}
