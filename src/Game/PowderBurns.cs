/*
 * Powder burns: each hit the character lands with a firearm also strikes the target with the attack
 * the ability's data names for that kind of gun (pistol, arquebus or blunderbuss), whose effects last
 * that gun's effect duration.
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
	[Serializable]
	public class PowderBurns : GenericAbility
	{
		public static new readonly Guid TypeID = new Guid("bbb31269-f9d7-4155-ac36-b691a4fc54da");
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
			// The base class's version is written ahead of the base data. Load reads that int back
			// and passes it to base.Load, so these two writes must stay in this order.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			// Only version 1 is accepted; any other version throws before anything is read.
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into PowderBurns.");
			}
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Holds the duration set by the last gun hit that got past the guards. It is 0 until the
		/// first such hit and is never reset afterwards.
		/// </summary>
		private float m_effectDuration;

		public PowderBurnsAbilityGameData PowderBurnsData
		{
			get { return GenericAbilityData as PowderBurnsAbilityGameData; }
		}

		public override float GetStatusEffectDurationOverride()
		{
			// A positive stored duration wins. For example, a pistol hit with PistolEffectDuration
			// 4 makes the override 4. Zero falls back to the base value.
			return m_effectDuration > 0f ? m_effectDuration : base.GetStatusEffectDurationOverride();
		}

		protected override void HandleStatsOnAttackHits(GameObject source, CombatEventArgs args)
		{
			base.HandleStatsOnAttackHits(source, args);
			PowderBurnsAbilityGameData data = PowderBurnsData;
			Weapon weapon = args.Damage != null && args.Damage.Attack != null ? args.Damage.Attack.WeaponOrigin : null;
			// Misses are skipped, as are hits with no weapon, victim or data. Hits from an attack
			// this ability launched itself are also skipped, so the extra attack cannot trigger
			// yet another one.
			if (data == null || weapon == null || args.Victim == null || args.Damage.IsMiss || args.Damage.Attack.TriggeringAbility == this)
			{
				return;
			}
			AttackBaseGameData attackData;
			switch (weapon.EquipmentType)
			{
				// The duration is set before attackData is checked, so it changes even when that
				// gun kind names no attack.
				case WeaponType.Pistol: attackData = data.AttackPistol; m_effectDuration = data.PistolEffectDuration; break;
				case WeaponType.Arquebus: attackData = data.AttackArquebus; m_effectDuration = data.ArquebusEffectDuration; break;
				case WeaponType.Blunderbuss: attackData = data.AttackBlunderbuss; m_effectDuration = data.BlunderbussEffectDuration; break;
				// Any other weapon type leaves m_effectDuration as it was.
				default: return;
			}
			if (!DataObject.IsNullOrEmpty(attackData))
			{
				AttackBase attack = AttackManager.AllocateAttack(attackData, Owner);
				if (attack != null)
				{
					// This tag is what makes the new attack's own hit fail the guard above.
					attack.TriggeringAbility = this;
					attack.ResolveImmediately(args.Victim);
				}
			}
		}
	}
}
