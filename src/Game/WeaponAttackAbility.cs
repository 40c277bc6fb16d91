/*
 * Turns the owner's equipped weapon attacks into an ability. Each read of Attack or
 * SecondaryAttack fetches the owner AI's primary and secondary attacks again and filters them by
 * the ability's range category and by whether it is a single or a full attack. The ability is
 * marked not ready when no equipped weapon matches its range. ReadyAttack copies the ability's
 * empowered state onto the chosen attacks and CleanupAttacks clears it, so the two calls bracket a
 * use. Damage, accuracy and penetration get the ability's own bonuses, and the defenses shown come
 * either from the weapons or from a defense fixed in the ability data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using Onyx;
using Game.GameData;
using Newtonsoft.Json;

namespace Game
{
	[System.Serializable]
	public class WeaponAttackAbility : GenericAbility
	{	
		public readonly static System.Guid TypeID = new System.Guid("b268dc8c-ba75-4434-9596-efa6a9ec2930");
		public const int SaveVersion = 1;
		[System.NonSerialized]
		private int m_loadVersion = 0;
		
		[System.Serializable]
		private class PersistentData
		{
		}

		
		public WeaponAttackAbility() : base()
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
			// Writes the base class save version first; LoadVersion1 reads it back in the same
			// order.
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
				throw new Exception("Invalid version number " + version + " passed into WeaponAttackAbility.");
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

		public WeaponAttackAbilityGameData WeaponAttackAbilityData
		{
			// Returns null rather than throwing when the ability data is of another type.
			get { return GenericAbilityData as WeaponAttackAbilityGameData; }
		}

		/// <summary>
		/// Set only by CheckWeaponAttacks; it keeps a second attack only for full attacks.
		/// </summary>
		protected AttackBase m_secondaryAttack = null;
		public override AttackBase Attack
		{
			get
			{
				// Worked out again on every read, so the result follows weapon swaps.
				CheckWeaponAttacks();
				return m_attack;
			}
		}

		public override AttackBase SecondaryAttack
		{
			get
			{
				CheckWeaponAttacks();
				return m_secondaryAttack;
			}
		}

		public void CheckWeaponAttacks()
		{
			// With no owner AI or no ability data, the attacks from the previous call stay as they
			// were.
			if (OwnerAI != null && WeaponAttackAbilityData != null)
			{
				AttackBase primary = OwnerAI.GetPrimaryAttack();
				AttackBase secondary = OwnerAI.GetSecondaryAttack();
				
				// Defaults used when no range check below picks an attack: a non-matching attack
				// is not used.
				m_attack = null;
				m_secondaryAttack = null;

				// Example: the range is Ranged, the primary attack is melee and the secondary is
				// ranged; the secondary becomes m_attack and m_secondaryAttack is always cleared.
				if (WeaponAttackAbilityData.Type == AbilityWeaponType.Primary)
				{
					if (primary != null && AttackUtils.MatchesRangeType(primary, WeaponAttackAbilityData.Range))
					{
						m_attack = primary;
					} 
					else if (secondary != null && AttackUtils.MatchesRangeType(secondary, WeaponAttackAbilityData.Range))
					{
						m_attack = secondary;
					}
					m_secondaryAttack = null;
				}
				else if (WeaponAttackAbilityData.Type == AbilityWeaponType.FullAttack)
				{
					if (primary != null && AttackUtils.MatchesRangeType(primary, WeaponAttackAbilityData.Range))
					{
						m_attack = primary;
					}
					if (secondary != null && AttackUtils.MatchesRangeType(secondary, WeaponAttackAbilityData.Range)) 
					{
						// With no primary attack, a matching secondary is moved up to m_attack so
						// the full attack still has a main attack.
						if (m_attack == null)
						{
							m_attack = secondary;
							m_secondaryAttack = null;
						}
						else
						{	
							m_secondaryAttack = secondary;
						}
					}
				}
			}
		}
		
		public override bool UsePrimaryOrFullAttack 
		{
			get { return true; }
		}
		
		protected override bool ShouldShowActivation 
		{
			get
			{
				return false;
			}
		}

		protected override void CalculateWhyNotReady()
		{
			base.CalculateWhyNotReady();
			
			if (!ValidateWeapons())
			{
				// Adds the invalid-weapons bit to whatever reasons the base class found.
				m_whyNotReady |= NotReadyMask(NotReadyValue.InvalidWeaponsEquipped);
			}
		}

		public override int GetWhyNotReadyDecisionTree()
		{
			int notReadyValue = base.GetWhyNotReadyDecisionTree();
			
			if (!ValidateWeapons())
			{
				notReadyValue |= NotReadyMask(NotReadyValue.InvalidWeaponsEquipped);
			}
			
			return notReadyValue;
		}
		
		private bool ValidateWeapons()
		{
			bool weaponsValid = false;
			// Both passes even with no weapons equipped; Melee or Ranged pass when either slot
			// holds a matching attack.
			if (WeaponAttackAbilityData.Range == AttackRangeCategory.Both) {
				weaponsValid = true;
			} else if (WeaponAttackAbilityData.Range == AttackRangeCategory.Melee) {
				if (OwnerAI != null) {
					AttackBase primary = OwnerAI.GetPrimaryAttack();
					if (primary != null && primary is AttackMelee) { weaponsValid=true; }
					AttackBase secondary = OwnerAI.GetSecondaryAttack();
					if (secondary != null && secondary is AttackMelee) { weaponsValid=true; }
				}
			} else if (WeaponAttackAbilityData.Range == AttackRangeCategory.Ranged) {
				if (OwnerAI != null) {
					AttackBase primary = OwnerAI.GetPrimaryAttack();
					if (primary != null && primary is AttackRanged) { weaponsValid=true; }
					AttackBase secondary = OwnerAI.GetSecondaryAttack();
					if (secondary != null && secondary is AttackRanged) { weaponsValid=true; }
				}
			}
			// False with no owner AI or for any other range value.
			return weaponsValid;
		}
		
		public override void CastImmediately(GameObject target)
		{
			// Both overloads go straight to HitFrame with both flags false.
			HitFrame(target, false, false);
		}
		
		public override void CastImmediately(Vector3 target)
		{
			HitFrame(target, false, false);
		}

		protected override void ReadyAttack()
		{
			base.ReadyAttack();

			if (OwnerAI != null)
			{
				CheckWeaponAttacks();
				if (m_attack != null)
				{
					// Carries the ability's empowered state onto the weapon attack; CleanupAttacks
					// resets it to false.
					m_attack.Empowered = Empowered;
				}
				if (WeaponAttackAbilityData.Type == AbilityWeaponType.FullAttack && m_secondaryAttack != null)
				{
					m_secondaryAttack.Empowered = Empowered;
				}
			}
		}

		protected override void GetAllDefenses(CharacterStats attacker, bool[] defenses, IList<int> accuracies)
		{
			CheckWeaponAttacks();

			// Count means the ability has no defense of its own, so each weapon attack adds its
			// own defenses.
			if (WeaponAttackAbilityData.DefendedBy == DefenseType.Count)
			{
				if (m_attack != null)
				{
					m_attack.GetAllDefenses(attacker, this, defenses, accuracies);
				}

				if (WeaponAttackAbilityData.Type == AbilityWeaponType.FullAttack && m_secondaryAttack != null)
				{
					m_secondaryAttack.GetAllDefenses(attacker, this, defenses, accuracies);
				}
			}
			else
			{
				if (WeaponAttackAbilityData.DefendedBy != DefenseType.None)
				{
					// Marks the fixed defense and records the accuracy of the primary attack under
					// this ability, skipping a value already in the list.
					defenses[(int)(WeaponAttackAbilityData.DefendedBy)] = true;
					int accuracy = attacker.CalculateAccuracyForUi(m_attack, this);
					if (!accuracies.Contains(accuracy))
					{
						accuracies.Add(accuracy);
					}
				}

				// Count is left out here as well as None.
				if (WeaponAttackAbilityData.AfflictionsDefendedBy != DefenseType.None &&
					WeaponAttackAbilityData.AfflictionsDefendedBy != DefenseType.Count)
				{
					defenses[(int)(WeaponAttackAbilityData.AfflictionsDefendedBy)] = true;
					int accuracy = attacker.CalculateAccuracyForUi(m_attack, this);
					if (!accuracies.Contains(accuracy))
					{
						accuracies.Add(accuracy);
					}
				}
			}
		}

		protected override void GetAllDamage(CharacterStats attacker, ref List <string> damages, ref List<string> penetrations)
		{
			CheckWeaponAttacks();
			
			// Each read of Attack and SecondaryAttack runs CheckWeaponAttacks again.
			if (Attack != null)
			{
				Attack.AttackData.GetAllDamages(attacker, GenericAbilityData, Attack, ref damages, ref penetrations);
			}
			if (SecondaryAttack != null)
			{
				SecondaryAttack.AttackData.GetAllDamages(attacker, GenericAbilityData, SecondaryAttack, ref damages, ref penetrations);
			}
		}
		
		public override void AdjustDamage(DamageInfo damage, StatBreakdown breakdown = null)
		{
			base.AdjustDamage(damage, breakdown);
			// The ability's multiplier is applied after the base adjustments.
			damage.DamageAmount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, WeaponAttackAbilityData.BonusDamageMultiplier, this));
		}

		public override AdjustedValue AdjustAccuracy(AdjustedValue value, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
		{
			// Empowered uses add the shared empowered bonus on top of the ability's own bonus.
			if (empowered)
			{
				value.Add(StatBreakdown.AddAdditiveBonus(breakdown, AbilitySettingsGameData.Instance.EmpoweredWeaponAccuracyBonus, this));
			}
			
			value.Add(StatBreakdown.AddAdditiveBonus(breakdown, WeaponAttackAbilityData.BonusAccuracy, this));
			
			return value;
		}
		
		public override AdjustedValue AdjustPenetration(AdjustedValue value, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
		{
			if (empowered)
			{
				value.Add(StatBreakdown.AddAdditiveBonus(breakdown, AbilitySettingsGameData.Instance.EmpoweredWeaponPenetrationBonus, this));
			}
			
			value.Add(StatBreakdown.AddAdditiveBonus(breakdown, WeaponAttackAbilityData.BonusPenetration, this));
			
			return value;
		}
		

		public void CleanupAttacks()
		{
			// Undoes ReadyAttack so later weapon attacks outside this ability are not empowered.
			if (m_attack != null)
			{
				m_attack.Empowered = false;
			}
			if (WeaponAttackAbilityData.Type == AbilityWeaponType.FullAttack
				&& m_secondaryAttack != null)
			{
				m_secondaryAttack.Empowered = false;
			}
		}
		
		public override void Destroy()
		{
			// Drops the weapon attack references and the owner.
			m_attack = null;
			m_secondaryAttack = null;
			Owner = null;
		}
		
		public override string GetTooltipContentHelper(GameObject owner, StatusEffectFormatMode mode, bool advancedMode) 
		{
			StringBuilder blockReturn = new StringBuilder();

			AppendActionType(blockReturn, owner);
			
			//attack accuracy bonus & penetration
			AppendAccuracyProperties(blockReturn, owner);
			AppendDamageProperties(blockReturn, owner);
			// The interrupt line appears only when the data sets an interrupt hit type.
			if (WeaponAttackAbilityData.InterruptsOn != HitType.None)
			{
				blockReturn.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2587), // "Interrupts On" 
						StatBlockUtils.StringKeyColors.Default, 
						GuiStringTable.GetHitTypeString(WeaponAttackAbilityData.InterruptsOn)));
			}
			
			blockReturn.AppendLine(GenericAbilityData.GetTooltipContentHelper(this, Owner, mode, advancedMode));
			
			// The generic ability text comes last; Trim removes the final line break.
			return blockReturn.ToString().Trim();
		}
	}
}
