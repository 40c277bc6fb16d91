/*
 * Safeguard: once per combat, when a hit leaves the character's health below StaminaTriggerPercent of
 * its most, the ability casts itself on the character (its status effects lasting SafeguardDuration)
 * and knocks down those around with its AoeProneAttack.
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
	public class Safeguard : GenericAbility
	{
		/// <summary>
		/// Uses new to hide the base class's TypeID, and GetTypeID returns this value, so a saved
		/// Safeguard is identified by this ID.
		/// </summary>
		public static new readonly Guid TypeID = new Guid("ee40e711-c5c0-4af2-ae94-3a00956cd445");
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
			// Writes an int ahead of the base class's data. Load reads that int back first and
			// passes it to base.Load, so the two methods must keep this order.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			// Load throws for any version other than 1.
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into Safeguard.");
			}
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Set when the ability triggers and cleared at each combat start. This limits the effect
		/// to once per combat.
		/// </summary>
		private bool m_triggeredThisCombat;

		public SafeguardAbilityGameData SafeguardData
		{
			get { return GenericAbilityData as SafeguardAbilityGameData; }
		}

		public override float GetStatusEffectDurationOverride()
		{
			// If the ability data is not SafeguardAbilityGameData, the base duration is used.
			return SafeguardData != null ? SafeguardData.SafeguardDuration : base.GetStatusEffectDurationOverride();
		}

		public override void HandleOnCombatStart()
		{
			base.HandleOnCombatStart();
			m_triggeredThisCombat = false;
		}

		public override void HandleOnDamaged(GameObject myObject, CombatEventArgs args)
		{
			base.HandleOnDamaged(myObject, args);
			if (m_triggeredThisCombat || SafeguardData == null || OwnerHealth == null || OwnerHealth.IsDeadOrUnconscious)
			{
				return;
			}
			// The check is strict. With a trigger of 25, a ratio of 0.24 gives 24 and triggers; a
			// ratio of 0.25 gives exactly 25 and does not.
			if (OwnerHealth.CurrentHealthRatio * 100f < SafeguardData.StaminaTriggerPercent)
			{
				// The flag is set before the cast and the attack. Any damage handled while they
				// resolve then returns at the guard above.
				m_triggeredThisCombat = true;
				CastImmediately(Owner);
				if (!DataObject.IsNullOrEmpty(SafeguardData.AoeProneAttack))
				{
					AttackBase attack = AttackManager.AllocateAttack(SafeguardData.AoeProneAttack, Owner);
					if (attack != null)
					{
						// The attack resolves at the owner's own position and records this ability
						// as its trigger.
						attack.TriggeringAbility = this;
						attack.ResolveImmediately(Owner.transform.position);
					}
				}
			}
		}
	}
}
