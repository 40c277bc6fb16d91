/*
 * An ability with a follow-up attack (its game data's ExtraAttack): the follow-up strikes the target
 * whenever the ability's own attack misses it, and strikes the last target once more when the ability ends.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using Game.GameData;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Gives an ability a follow-up attack taken from its game data's ExtraAttack. Each damage
	/// event from this ability records its victim, and a miss launches the follow-up at that victim
	/// at once. When the ability deactivates, the follow-up strikes the last recorded victim once
	/// more, and the record is then cleared.
	/// </summary>
	[Serializable]
	public class GenericAbilityWithExtraAttackOnMissAndEnd : GenericAbility
	{
		public static new readonly Guid TypeID = new Guid("2244a511-7538-4f6b-a8f6-0db58babc67f");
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
			// Load reads this int back and passes it to base.Load, so it must be written before
			// the base data.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			// Only version 1 is accepted; any other throws before anything is read.
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into GenericAbilityWithExtraAttackOnMissAndEnd.");
			}
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		private GameObject m_lastTarget;

		public GenericAbilityWithExtraAttackOnMissAndEndGameData ExtraAttackData
		{
			get { return GenericAbilityData as GenericAbilityWithExtraAttackOnMissAndEndGameData; }
		}

		protected override void HandleStatsOnDamageFinal(GameObject source, CombatEventArgs args)
		{
			base.HandleStatsOnDamageFinal(source, args);
			// Only damage dealt by this ability to a victim counts; a hit just records the victim.
			if (args.Damage != null && args.Damage.Ability == this && args.Victim != null)
			{
				m_lastTarget = args.Victim;
				if (args.Damage.IsMiss)
				{
					LaunchExtraAttack(args.Victim);
				}
			}
		}

		protected override void DeactivateImpl()
		{
			base.DeactivateImpl();
			if (m_lastTarget != null)
			{
				LaunchExtraAttack(m_lastTarget);
				// Clearing it means a later deactivation with no new damage launches nothing.
				m_lastTarget = null;
			}
		}

		private void LaunchExtraAttack(GameObject target)
		{
			// Without the derived game data or its ExtraAttack, both callers silently do nothing.
			if (ExtraAttackData == null || DataObject.IsNullOrEmpty(ExtraAttackData.ExtraAttack))
			{
				return;
			}
			AttackBase attack = AttackManager.AllocateAttack(ExtraAttackData.ExtraAttack, Owner);
			if (attack != null)
			{
				attack.TriggeringAbility = this;
				attack.ResolveImmediately(target);
			}
		}
	}
}
