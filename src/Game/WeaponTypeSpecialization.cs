/*
 * Specialization in some weapon types (WeaponTypeSpecializationGameData.WeaponType): while the
 * character attacks with one of them (or with a weapon of universal type, unless DisallowUniversal),
 * it carries the ability's BonusAccuracyStatusEffect; an attack with any other weapon takes it off.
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
	public class WeaponTypeSpecialization : GenericAbility
	{
		public static new readonly Guid TypeID = new Guid("5f5ac112-713d-476c-9b21-6d86b921be8d");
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
			// Writes the base version first; Load reads it back in the same order.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			// Any save version other than 1 throws.
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into WeaponTypeSpecialization.");
			}
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Null when the ability's data is of another type; Applies and the attack handler then do
		/// nothing.
		/// </summary>
		public WeaponTypeSpecializationGameData WeaponTypeSpecializationData
		{
			get { return GenericAbilityData as WeaponTypeSpecializationGameData; }
		}

		/// <summary>Whether the attack is made with a weapon of one of the specialized types.</summary>
		public bool Applies(AttackBase attack)
		{
			// Null data or an attack without a WeaponOrigin never qualifies. A universal weapon
			// qualifies unless DisallowUniversal is set; otherwise the weapon's EquipmentType must
			// equal one entry's WeaponType. For example, if the list holds two types and the
			// weapon matches the second, the result is true.
			WeaponTypeSpecializationGameData data = WeaponTypeSpecializationData;
			Weapon weapon = attack != null ? attack.WeaponOrigin : null;
			if (data == null || weapon == null)
			{
				return false;
			}
			if (weapon.IsUniversalType && !data.DisallowUniversal)
			{
				return true;
			}
			// A null WeaponType list counts as empty, so only the universal case can succeed.
			foreach (WeaponTypeStructure entry in data.WeaponType ?? new WeaponTypeStructure[0])
			{
				if (entry.WeaponType == weapon.EquipmentType)
				{
					return true;
				}
			}
			return false;
		}

		protected override void HandleStatsOnAttackEnter(GameObject source, CombatEventArgs args)
		{
			base.HandleStatsOnAttackEnter(source, args);
			StatusEffectManager effects = OwnerStats != null ? OwnerStats.StatusEffectManager : null;
			StatusEffectGameData bonus = WeaponTypeSpecializationData != null ? WeaponTypeSpecializationData.BonusAccuracyStatusEffect : null;
			// Nothing to apply without a status manager, a bonus effect, or damage data for the
			// attack.
			if (effects == null || DataObject.IsNullOrEmpty(bonus) || args.Damage == null)
			{
				return;
			}
			bool applies = Applies(args.Damage.Attack);
			bool has = HasBonus(effects, bonus);
			// The effect is added only when it is missing, so repeated qualifying attacks do not
			// stack copies of it.
			if (applies && !has)
			{
				effects.AddNewEffect(bonus, this);
			}
			else if (!applies && has)
			{
				// Only instances that this ability created are removed; the same effect from any
				// other origin stays.
				effects.ClearStatusEffects(e => e.GameData == bonus && IStatusEffectOriginUtility.GetOriginOfType<WeaponTypeSpecialization>(e.Origin) == this);
			}
		}

		/// <summary>
		/// Matches both the effect data and this ability as origin, mirroring the removal filter
		/// above.
		/// </summary>
		private bool HasBonus(StatusEffectManager effects, StatusEffectGameData bonus)
		{
			foreach (StatusEffectInstance effect in effects.StatusEffects)
			{
				if (effect.GameData == bonus && IStatusEffectOriginUtility.GetOriginOfType<WeaponTypeSpecialization>(effect.Origin) == this)
				{
					return true;
				}
			}
			return false;
		}
	}
}
