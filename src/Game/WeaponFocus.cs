/*
 * Gives an ability that applies its status effects when an attack by its owner matches the weapon
 * specialization category set in its data. The check runs as an attack begins. A flag on the
 * damage record makes sure focus effects are applied once for each damage, since any later focus
 * ability that sees the flag skips it.
 */
using System;
using System.IO;
using Game.GameData;
using System.Text;
using UnityEngine;
using Onyx;
using Newtonsoft.Json;

namespace Game
{
	[System.Serializable]
	public class WeaponFocus : GenericAbility
	{
		public readonly static System.Guid TypeID = new System.Guid("8131ed0e-33b9-45b9-b87e-ef6e21c815dc");
		public const int SaveVersion = 1;
		[System.NonSerialized]
		private int m_loadVersion = 0;

		
		[System.Serializable]
		private class PersistentData
		{
		}

		public WeaponFocus() : base()
		{
		}

		public override System.Guid GetTypeID()
		{
			return TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		public override void Save(BinaryWriter writer)
		{
			// Writes the base save version first; LoadVersion1 reads it back in the same order.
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
			
			// Only version 1 loads; any other value throws.
			if (m_loadVersion == 1)
			{
				LoadVersion1(reader);
			}
			else
			{
				throw new Exception("Invalid version number " + version + " passed into WeaponFocus.");
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		private void LoadVersion1(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
		}

		public WeaponFocusAbilityGameData WeaponFocusAbilityData
		{
			// Returns null when the ability data is of another type.
			get { return GenericAbilityData as WeaponFocusAbilityGameData; }
		}

		protected override void HandleStatsOnAttackEnter(GameObject source, CombatEventArgs args)
		{
			base.HandleStatsOnAttackEnter(source, args);
			// Requires a matching category and a damage not yet flagged by any focus ability.
			if (WeaponSpecialization.WeaponSpecializationApplies(args.Damage.Attack, WeaponFocusAbilityData.SpecializationCategory) && !args.Damage.WeaponFocusApplied)
			{
				ApplyStatusEffects();
				// Setting the flag after applying stops a second focus ability from adding effects
				// to the same damage.
				args.Damage.WeaponFocusApplied = true;
			}
		}

		protected override bool OverrideEffectApplication
		{
			get { return true; }
		}

		public override int UIGetBonusAccuracyOnAttack(GameObject source, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null)
		{
			int blockReturn = base.UIGetBonusAccuracyOnAttack(source, attack, breakdown);

			// Passes the base value through unchanged.
			return blockReturn;
		}
	}
}
