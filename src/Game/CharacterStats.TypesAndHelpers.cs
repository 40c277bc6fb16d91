/*
 * Adjusts hit types, scales damage by armor penetration, tracks flanking and checks status-effect
 * immunity for one character, along with the nested types and shared static fields these helpers
 * use. Hit-type adjustment works on a shared DamageInfo. The attacker's outgoing method applies
 * its own bonuses that can move a crit, hit, graze or miss up or down. The defender's incoming
 * method then applies forced evasion, resistance and its own shifts, and each side records the
 * effect type that caused a change. The flanking helpers keep m_flankers and the Flanked
 * affliction in step with the AI controller's ThreatenedBy list, and most helpers query the lazily
 * created StatusEffectManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using OEIFormats.FlowCharts;
using Game.GameData;
using Game.UI;
using OEIFormats;

namespace Game
{
	public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, IGameDataOwner, IIcon, IUniqueID
	{
		/// <summary>
		/// Handlers receive the DamageInfo by reference, so they can replace the value the caller
		/// holds, not only change its contents.
		/// </summary>
		public delegate void DamageModifier(ref DamageInfo damage, GameObject enemy);
		public delegate void FatigueLevelChanged(Game.GameData.FatigueLevel newlevel);
		/// <summary>
		/// The defense score is passed by reference, so each handler can raise or lower it before
		/// the caller reads it back.
		/// </summary>
		public delegate void DefenseEvent(DefenseType defenseType, AttackBase attack, GameObject enemy, bool isSecondary, ref int defense);

		/// <summary>
		/// Each value is a single bit, so flags combine; for example, Attributes | Skills is 6.
		/// </summary>
		[Flags]
		public enum DebugFlags
		{
			Properties = 1,
			Attributes = 2,
			Skills = 4,
			Team = 8,
			Abilities = 0x10,
			StatusEffects = 0x20,
			Sticky = 0x40,
			Resources = 0x80,
			Keywords = 0x100
		}

		public enum EffectType
		{
			Beneficial,
			Hostile,
			All
		}

		/// <summary>
		/// Every field is marked NonSerialized, and Clear returns each one to the same value its
		/// initializer gives.
		/// </summary>
		[System.Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public int m_experience;
			[NonSerialized]
			public int Level;
			[NonSerialized]
			public int m_notifiedLevel = 1;
			[NonSerialized]
			public float m_fatigueAccrued;

			[NonSerialized]
			public bool EvadeEverything;
			[NonSerialized]
			public int AttackerToHitRollOverride = -1;

			[NonSerialized]
			public float CurrentGrimoireCooldown;
			[NonSerialized]
			public float m_detectTimer;
			[NonSerialized]
			public float RecoveryTimer;

			[NonSerialized]
			public bool m_hasStartingAbilities;

			[NonSerialized]
			public Dictionary<ModalGroupGameData, float> ModalCooldownTimers = new Dictionary<ModalGroupGameData, float>();
			[NonSerialized]
			public List<GenericTalentGameData> m_talents = new List<GenericTalentGameData>();

			[NonSerialized]
			public OnyxInt EmpowerPointsUsed = default(OnyxInt);
			[NonSerialized]
			public List<GenericAbilityGameData> m_activeProficiencyAbilities = new List<GenericAbilityGameData>();
			[NonSerialized]
			public List<Guid> AbilityHistory = new List<Guid>();

			[NonSerialized]
			public Dictionary<CharacterClassGameData, IntArray> SpellCastsUsed = new Dictionary<CharacterClassGameData, IntArray>();
			[NonSerialized]
			public Dictionary<CharacterClassGameData, int> AbilityPoolPointsUsed = new Dictionary<CharacterClassGameData, int>();

			[NonSerialized]
			public float PerEncounterResetTimer;

			/// <summary>
			/// A cleared instance matches a new one: m_notifiedLevel goes back to 1 and
			/// AttackerToHitRollOverride back to -1. The collections are emptied in place rather
			/// than replaced, so any outside references to them stay valid.
			/// </summary>
			public void Clear()
			{
				m_experience = 0;
				Level = 0;
				m_notifiedLevel = 1;
				m_fatigueAccrued = 0;
				EvadeEverything = false;
				AttackerToHitRollOverride = -1;
				CurrentGrimoireCooldown = 0f;
				m_detectTimer = 0f;
				RecoveryTimer = 0f;
				m_hasStartingAbilities = false;
				this.ModalCooldownTimers.Clear();
				m_talents.Clear();
				EmpowerPointsUsed = default(OnyxInt);
				m_activeProficiencyAbilities.Clear();
				this.AbilityHistory.Clear();
				this.SpellCastsUsed.Clear();
				this.AbilityPoolPointsUsed.Clear();
				this.PerEncounterResetTimer = 0f;
			}
		}

		public class CoreData : IHasCharacterClasses, ICloneable
		{
			public int CharacterLevel;
			public Dictionary<CharacterClassGameData, CharacterClassLevelData> AllClassLevelData = new Dictionary<CharacterClassGameData, CharacterClassLevelData>();

			public GenderGameData Gender;
			public RaceGameData Race;
			public SubraceGameData Subrace;

			public CultureGameData Culture;
			public BackgroundGameData Background;

			public List<GameDataObject> KnownUnlockables = new List<GameDataObject>();

			public Dictionary<SkillGameData, int> SkillValues = new Dictionary<SkillGameData, int>();
			/// <summary>
			/// The array is allocated with six slots here, and Copy writes into the clone's own
			/// array rather than creating one.
			/// </summary>
			public int[] BaseAttributes = new int[6];

			public SpeakerGameData Speaker;

			public bool IsPlayerCharacter;
			public bool IsHiredAdventurer;
			public bool IsPartyMember;

			public CharacterStatsGameData CharacterStatsData;

			public CoreData()
			{
			}

			/// <summary>
			/// Returns the same result as Copy, typed as object to satisfy ICloneable.
			/// </summary>
			public object Clone()
			{
				return this.Copy();
			}

			public CoreData Copy()
			{
				// Game data references such as gender, race, culture and background are shared
				// with the source. The containers are filled into the clone's own instances.
				CoreData retdata = new CoreData()
				{
					CharacterLevel = CharacterLevel,
					Gender = Gender,
					Race = Race,
					Subrace = Subrace,
				};
				// The class level data is handed to DeepCopyTo with the clone's own dictionary as
				// the target, rather than sharing the source dictionary.
				this.AllClassLevelData.DeepCopyTo<CharacterClassGameData, CharacterClassLevelData>(retdata.AllClassLevelData);
				retdata.Culture = Culture;
				retdata.Background = Background;
				retdata.Speaker = Speaker;
				// A new list means adding or removing unlockables on the clone leaves the source's
				// list alone, though the entries themselves are the same objects.
				retdata.KnownUnlockables = new List<GameDataObject>(KnownUnlockables);
				retdata.IsPlayerCharacter = IsPlayerCharacter;
				retdata.IsHiredAdventurer = IsHiredAdventurer;
				retdata.IsPartyMember = IsPartyMember;
				this.SkillValues.CopyTo<SkillGameData, int>(retdata.SkillValues);
				// Each element is copied into the clone's own array, so later edits to either
				// array stay separate.
				for (int i = 0; i < BaseAttributes.Length; i++)
				{
					retdata.BaseAttributes[i] = BaseAttributes[i];
				}
				retdata.CharacterStatsData = this.CharacterStatsData;
				return retdata;
			}

			/// <summary>
			/// Removes every known unlockable whose ID matches the ability the skill adds. A null
			/// skill, or a null or empty AddAbility, leaves the list unchanged.
			/// </summary>
			public void RemoveKnownSkill(UnlockableAbility skill)
			{
				if (skill == null)
				{
					return;
				}
				GameDataObject addAbility = skill.AddAbility;
				if (!Onyx.DataObject.IsNullOrEmpty(addAbility))
				{
					// Walking backward keeps RemoveAt from skipping the entry that slides into the
					// removed slot, so duplicates with the same ID are all removed.
					for (int i = KnownUnlockables.Count - 1; i >= 0; i--)
					{
						if (KnownUnlockables[i].ID == addAbility.ID)
						{
							KnownUnlockables.RemoveAt(i);
						}
					}
				}
			}

			/// <summary>
			/// Returns the live dictionary, not a copy, so changes the caller makes alter this
			/// CoreData.
			/// </summary>
			public Dictionary<CharacterClassGameData, CharacterClassLevelData> GetAllClassLevelData()
			{
				return this.AllClassLevelData;
			}
		}

		public static readonly Guid TypeID = new Guid(0xa6e5bbdc, 0x258a, 0x48ad, 0xbb, 0x14, 0x6f, 0xee, 0x6e, 0xf2, 0x85, 0xb6);

		private static bool s_debugStats = false;

		/// <summary>
		/// A scratch list shared by every CharacterStats; IsImmune clears it before each fill.
		/// </summary>
		private static readonly List<StatusEffectInstance> s_statusEffectInstances = new List<StatusEffectInstance>(20);
		private static readonly List<DamageProc> s_damageProcs = new List<DamageProc>(20);

		private static float fatigueSoundDelay = 3 * 60;	// 3 minutes
		private static bool s_PlayFatigueSoundWhenNotLoading = false;

		/// <summary>
		/// Applies the attacker's own status-effect bonuses to the hit type already set on damage.
		/// Only the branch for the current hit type runs, so at most one shift happens per call.
		/// AttackerStatModHitChange records which effect type caused the shift.
		/// </summary>
		public void AdjustHitTypeOfOutgoingAttack(DamageInfo damage)
		{
			AttackBase Attack = damage.Attack;
			if (damage.IsCriticalHit)
			{
				float CritToHitChanceBonus = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusCritToHitChance, Attack, null);
				if (CritToHitChanceBonus.Chance())
				{
					damage.IsPlainHit = true;
					damage.AttackerStatModHitChange = StatusEffectType.BonusCritToHitChance;
				}
			}
			else if (damage.IsPlainHit)
			{
				// The hit-to-crit chance is the sum of four sources: the flat bonus, a bonus tied
				// to the enemy's health, the enemy's difficulty bonus and a bonus tied to
				// distance.
				float HitToCritChanceBonus = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusHitToCritChance, Attack, null);
				CharacterStats enemyCharacterStats = ComponentUtils.GetComponent<CharacterStats>(damage.Target);
				Health enemyHealth = ComponentUtils.GetComponent<Health>(damage.Target);

				float HitToCritBonusOnEnemyHealth = 0.0f;
				if (enemyHealth != null)
				{
					// This queries with the target's current health ratio as the extra value and a
					// LessThan operator. It stays 0 when the target has no Health component.
					HitToCritBonusOnEnemyHealth = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusHitToCritChanceEnemyHealth, Attack,
						new StatusEffectQueryParams()
						{
							CompareExtraValue = true,
							ExtraValue = enemyHealth.CurrentHealthRatio,
							ExtraValueOperator = Operator.LessThan
						});
				}

				// A missing target gets float.MaxValue as its distance, so the distance query
				// still runs against a GreaterThanOrEqualTo comparison.
				float enemyDistance = (damage.Target == null) ? float.MaxValue : Onyx.Math.Distance2D(this.transform.position, damage.Target.transform.position);
				float HitToCritBonusOnEnemyDistance = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusHitToCritChanceEnemyDistance, Attack,
					new StatusEffectQueryParams()
					{
						CompareExtraValue = true,
						ExtraValue = enemyDistance,
						ExtraValueOperator = Operator.GreaterThanOrEqualTo
					});

				float HitToCritDifficultyBonus = (enemyCharacterStats == null) ? 0 : enemyCharacterStats.DifficultyHitToCritBonusChance;
				float TotalHitToCritChance = HitToCritChanceBonus + HitToCritBonusOnEnemyHealth + HitToCritDifficultyBonus + HitToCritBonusOnEnemyDistance;

				// A single roll is compared against cumulative bands to credit the crit to one
				// source. Example: flat 0.10, health 0.05, distance 0.05 and difficulty 0.10 give
				// a total of 0.30. A roll of 0.12 credits health, 0.18 credits distance, and 0.25
				// still crits but leaves AttackerStatModHitChange unchanged.
				float roll = OEIRandom.FloatValue();
				// When the roll fails, or when the attack cannot crit, control falls through to
				// the hit-to-graze test instead.
				if (roll < TotalHitToCritChance && damage.Attack.CanCrit)
				{
					if (roll < HitToCritChanceBonus)
					{
						damage.AttackerStatModHitChange = StatusEffectType.BonusHitToCritChance;
					}
					else if (roll < HitToCritChanceBonus + HitToCritBonusOnEnemyHealth)
					{
						damage.AttackerStatModHitChange = StatusEffectType.BonusHitToCritChanceEnemyHealth;
					}
					else if (roll < HitToCritChanceBonus + HitToCritBonusOnEnemyHealth + HitToCritBonusOnEnemyDistance)
					{
						damage.AttackerStatModHitChange = StatusEffectType.BonusHitToCritChanceEnemyDistance;
					}

					damage.IsCriticalHit = true;
				}
				else
				{
					float HitToGrazeChanceBonus = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusHitToGrazeChance, Attack, null);
					if (HitToGrazeChanceBonus.Chance())
					{
						damage.AttackerStatModHitChange = StatusEffectType.BonusHitToGrazeChance;

						// An attack that cannot graze is dropped to a miss instead.
						if (damage.Attack.CanGraze == true)
						{
							damage.IsGraze = true;
						}
						else
						{
							damage.IsMiss = true;
						}
					}
				}
			}
			else if (damage.IsGraze)
			{
				float GrazeToHitChanceBonus = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusGrazeToHitChance, Attack, null);
				float GrazeToHitChanceMeleeOneHand = 0f;
				// The one-handed melee bonus applies only when the attack is this character's
				// primary melee attack and the character is neither wielding a two-handed weapon
				// nor dual-wielding.
				if (damage.Attack != null &&
					m_equipment != null &&
					m_equipment.IsWieldingTwoHandedWeapon == false &&
					m_equipment.IsDualWielding == false &&
					m_equipment.PrimaryAttack is AttackMelee && m_equipment.PrimaryAttack == damage.Attack)
				{
					GrazeToHitChanceMeleeOneHand = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusGrazeToHitChanceMeleeOneHand, Attack, null);
				}

				float GrazeToMissChance = GrazeToHitChanceBonus + GrazeToHitChanceMeleeOneHand;
				// Banded roll: a roll below the general bonus credits that bonus, and the rest of
				// the band credits the one-hand melee bonus. With 0.2 and 0.1, a roll of 0.25
				// becomes a hit via one-hand, and 0.35 moves on to the graze-to-miss test.
				float roll = OEIRandom.FloatValue();

				if (roll < GrazeToMissChance)
				{
					if (roll < GrazeToHitChanceBonus)
					{
						damage.AttackerStatModHitChange = StatusEffectType.BonusGrazeToHitChance;
					}
					else
					{
						damage.AttackerStatModHitChange = StatusEffectType.BonusGrazeToHitChanceMeleeOneHand;
					}
					damage.IsPlainHit = true;
				}
				else
				{
					// The graze-to-miss chance is tried only after the graze-to-hit roll has
					// failed.
					float GrazeToMissChanceBonus = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusGrazeToMissChance, Attack, null);
					if (GrazeToMissChanceBonus.Chance())
					{
						damage.AttackerStatModHitChange = StatusEffectType.BonusGrazeToMissChance;
						damage.IsMiss = true;
					}
				}
			}
			else if (damage.IsMiss)
			{
				float MissToGrazeChance = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusMissToGrazeChance, Attack, null);
				if (MissToGrazeChance.Chance())
				{
					damage.AttackerStatModHitChange = StatusEffectType.BonusMissToGrazeChance;
					damage.IsGraze = true;
				}
			}
		}

		/// <summary>
		/// Applies the defender's adjustments in order of precedence: forced evasion, then
		/// resistance, then one shift chosen by the current hit type. Changes are recorded in
		/// DefenderStatModHitChange.
		/// </summary>
		public void AdjustHitTypeOfIncomingAttack(DamageInfo damage)
		{
			AttackBase Attack = damage.Attack;
			// forced miss outranks everything
			if (EvadeEverything)
			{
				damage.OriginalHitType = HitType.Miss;
				damage.IsMiss = true;
				return;
			}

			// resistances come after forced miss but outrank anything else
			if (!damage.IsMiss)
			{
				// The resistance check is skipped when the attack already misses. A successful
				// check marks the attack as both missed and resisted, then returns before any
				// other shift.
				float AttackResistanceChance = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.AttackResistance, Attack, null);
				if (AttackResistanceChance.Chance())
				{
					damage.DefenderStatModHitChange = StatusEffectType.AttackResistance;
					damage.IsMiss = true;
					damage.IsResisted = true;
					return;
				}
			}

			if (damage.IsCriticalHit)
			{
				float CritToHitChance = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyCritToHitChance, Attack, null);
				if (CritToHitChance.Chance())
				{
					damage.DefenderStatModHitChange = StatusEffectType.EnemyCritToHitChance;
					// Clearing IsCriticalHit downgrades the crit; this side has no crit-to-graze
					// step.
					damage.IsCriticalHit = false;
				}
			}
			else if (damage.IsPlainHit)
			{
				float HitToGrazeChance = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyHitToGrazeChance, Attack, null);
				float HitToGrazeChanceOnDeflectReflex = 0f;
				// The defense-specific bonuses count only when the attack was defended by a
				// matching defense and are 0 otherwise.
				if (damage.DefendedBy == DefenseType.Deflect || damage.DefendedBy == DefenseType.Reflex)
				{
					HitToGrazeChanceOnDeflectReflex = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyDeflectReflexHitToGrazeChance, Attack, null);
				}
				float HitToGrazeChanceOnFortitudeWill = 0f;
				if (damage.DefendedBy == DefenseType.Fortitude || damage.DefendedBy == DefenseType.Will)
				{
					HitToGrazeChanceOnFortitudeWill = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyFortitudeWillHitToGrazeChance, Attack, null);
				}

				float TotalHitToGrazeChance = HitToGrazeChance + HitToGrazeChanceOnDeflectReflex + HitToGrazeChanceOnFortitudeWill;
				float roll = OEIRandom.FloatValue();
				// The bands are checked as general, then Deflect/Reflex, then Fortitude/Will. The
				// attribution is written even when Attack is null, but the hit type changes only
				// when Attack is present.
				if (roll < TotalHitToGrazeChance)
				{
					if (roll < (HitToGrazeChance)) { damage.DefenderStatModHitChange = StatusEffectType.EnemyHitToGrazeChance; }
					else if (roll < (HitToGrazeChance + HitToGrazeChanceOnDeflectReflex)) { damage.DefenderStatModHitChange = StatusEffectType.EnemyDeflectReflexHitToGrazeChance; }
					else { damage.DefenderStatModHitChange = StatusEffectType.EnemyFortitudeWillHitToGrazeChance; }

					if (Attack != null)
					{
						if (Attack.CanGraze == true)
						{
							damage.IsGraze = true;
						}
						else
						{
							damage.IsMiss = true;
						}
					}
				}
				else if (Attack != null && Attack.CanCrit == true)
				{
					float HitToCritChance = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyHitToCritChance, Attack, null);
					if (HitToCritChance.Chance())
					{
						damage.DefenderStatModHitChange = StatusEffectType.EnemyHitToCritChance;
						damage.IsCriticalHit = true;
					}
				}
			}
			else if (damage.IsGraze)
			{
				float GrazeToMissChance = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyGrazeToMissChance, Attack, null);
				if (GrazeToMissChance.Chance())
				{
					damage.DefenderStatModHitChange = StatusEffectType.EnemyGrazeToMissChance;
					damage.IsMiss = true;
				}
				else if (damage.DefendedBy == DefenseType.Reflex)
				{
					float GrazeToMissChanceReflex = this.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyReflexGrazeToMissChance, Attack, null);
					if (GrazeToMissChanceReflex.Chance())
					{
						damage.DefenderStatModHitChange = StatusEffectType.EnemyReflexGrazeToMissChance;
						damage.IsMiss = true;
					}
				}
			}
		}

		/// <summary>
		/// Only a party member reveals the defense, and it is revealed on the enemy's
		/// CharacterStats.
		/// </summary>
		public void RevealSecondaryDefense(GameObject enemy, DefenseType defendedBy)
		{
			if (this.IsPartyMember)
			{
				CharacterStats enemyChar = enemy.GetComponent<CharacterStats>();
				if (enemyChar != null)
				{
					enemyChar.RevealDefense(defendedBy);
				}
			}
		}

		/// <summary>
		/// Returns amount scaled by the penetration-versus-armor multiplier. In testing mode the
		/// value is computed with no breakdowns, popups or event. Immunity zeroes amount first, and
		/// Raw damage returns right after that, skipping armor, the event and the immunity notice.
		/// </summary>
		private float AdjustDamageForArmorHelper(AdjustedValue amount, DamageType dmgType, DamageInfo damageInfo, bool testing, bool skipBreakdowns = false, StatBreakdown damageBreakdown = null)
		{
			if (this.IsImmuneToDamageType(dmgType) == true)
			{
				amount = 0.0f;
			}

			if (dmgType == DamageType.Raw)
			{
				return amount;
			}

			// Without a damageInfo there is no armor step, and amount is returned unscaled apart
			// from immunity.
			if (damageInfo != null)
			{
				StatBreakdown armorBreakdown = null;
				StatBreakdown penetrationBreakdown = null;
				// Breakdowns are allocated only for real, non-skipped calls; otherwise null is
				// passed to the rating methods.
				if (!testing && !skipBreakdowns)
				{
					armorBreakdown = StatBreakdownUtility.AllocateArmorBreakdown();
					penetrationBreakdown = StatBreakdownUtility.AllocatePenetrationBreakdown();
				}

				GlobalGameSettingsGameData globalGameSettings = GlobalGameSettingsGameData.Instance;

				float defenderArmor = CalculateArmorRating(dmgType, damageInfo.AttackOrData, armorBreakdown);
				// Penetration comes from the attack when there is one, otherwise from the value
				// stored on damageInfo.
				AdjustedValue penetration = (damageInfo.Attack == null) ? damageInfo.PenetrationRating : damageInfo.Attack.GetPenetrationRating(penetrationBreakdown);

				// A critical hit multiplies penetration by CritPenetrationMult at the post-add
				// stage.
				if (damageInfo.IsCriticalHit == true)
				{
					penetration.Multiply(StatBreakdown.AddMultiplicativePostAddBonus(penetrationBreakdown, globalGameSettings.CritPenetrationMult, StringTableType.Gui, 56), StatBreakdown.MultiplyStage.MultiplyPostAdd);
				}

				int penRatioIndex = globalGameSettings.CombatSettingsComponent.GetPenetrationIndex(penetration, defenderArmor);
				float multiplier = globalGameSettings.CombatSettingsComponent.GetPenetrationMultiplier(damageInfo.Attacker, penetration, defenderArmor);
				int stringIndex;
				// The breakdown label is chosen by penetration index: one string for index 0,
				// another for the last index of PenetrationRatioMultipliers, and a third for
				// anything between.
				if (penRatioIndex > 0)
				{
					if (penRatioIndex < globalGameSettings.PenetrationRatioMultipliers.Length - 1)
					{
						stringIndex = 2947;
					}
					else
					{
						stringIndex = 2948;
					}
				}
				else
				{
					stringIndex = 2946;
				}

				amount.Multiply(StatBreakdown.AddMultiplicativeBonus(damageBreakdown, multiplier, StringTableType.Gui, stringIndex));

				// The notice appears only when the multiplier is below the notification threshold,
				// the attacker is an active party member, and the damage is positive and not
				// missed. The same conditions set IsNoPen.
				if (!testing && multiplier < globalGameSettings.NoPenetrationNotification)
				{
					if (PartyManager.Instance.IsActivePartyMember(damageInfo.Attacker))
					{
						if (damageInfo.DamageAmount > 0 && !damageInfo.IsMiss)
						{
							UIPopcornTextManager.ShowNotice(GuiStringTable.GetText(3960), gameObject);
							damageInfo.IsNoPen = true;
						}
					}
				}

				// This uses the same condition as the allocation above, so the ratings are
				// remembered only when their breakdowns exist.
				if (!testing && !skipBreakdowns)
				{
					damageInfo.RememberPenetrationRating(penetration, penetrationBreakdown);
					damageInfo.RememberArmorRating(defenderArmor, armorBreakdown);
				}
			}

			if (!testing)
			{
				// The event also fires when damageInfo is null, with a null attacker.
				this.OnApplyPenetrationRatio.Trigger(gameObject, new CombatEventArgs(damageInfo, (damageInfo == null) ? null : damageInfo.Attacker, gameObject));
			}

			if (!testing)
			{
				// The immunity notice shows when there is no damageInfo or when the attack did not
				// miss.
				bool IsImmune = this.IsImmuneToDamageType(dmgType);
				if (damageInfo == null || !damageInfo.IsMiss)
				{
					if (IsImmune == true)
					{
						UIPopcornTextManager.ShowNotice(GuiStringTable.GetText(2188), gameObject);
					}
				}
			}

			return amount;
		}

		/// <summary>
		/// Adds the base value, skill-specific effects, all-skill effects and the class/background
		/// bonus. Each float is truncated toward zero on its own. Example: base 5, skill 1.7 and
		/// all-skill 0.9 give 5 + 1 + 0 = 6 before the class bonus.
		/// </summary>
		protected int CalculateSkillInternal(SkillGameData skill, int baseValue, StatBreakdown breakdown = null)
		{
			int returnValue = baseValue;

			returnValue += (int)this.StatusEffectManager.CalculateValueForStat(StatusEffectType.Skill, new StatusEffectQueryParams() { Skill = skill }, breakdown);
			returnValue += (int)this.StatusEffectManager.CalculateValueForStat(StatusEffectType.SkillAll, breakdown);
			returnValue += GetClassBackgroundSkillBonus(skill, breakdown);

			return returnValue;
		}

		/// <summary>
		/// Checks whether the Flanked state should be added to ourselves.
		/// </summary>
		private void CheckToAddFlanked(AIController newEnemy)
		{
			// With no AI controller there is no threat list to read.
			if (m_aiController == null)
			{
				return;
			}
			// With fewer threateners than are needed to flank, nothing changes.
			if (m_aiController.ThreatenedBy.Count < this.EnemiesNeededToFlank)
			{
				return;
			}

			// cleanup destroyed combatants
			for (int i = m_flankers.Count - 1; i >= 0; i--)
			{
				if (m_flankers[i] == null)
				{
					m_flankers.RemoveAt(i);
				}
			}

			for (int i1 = 0; i1 < m_aiController.ThreatenedBy.Count; ++i1)
			{
				AIController combatant = m_aiController.ThreatenedBy[i1];

				if (combatant == newEnemy)
				{
					continue;
				}

				// When more than one enemy is needed, a threatener counts only if it is on the
				// opposite side of the target from newEnemy. Otherwise any other threatener pairs
				// with it.
				if (EnemiesNeededToFlank > 1 && GameUtilities.AreAttackersOnOppositeSidesOfTarget(combatant.gameObject, newEnemy.gameObject, this.gameObject) == false)
				{
					continue;
				}

				CharacterStats otherCharacterStats = combatant.CharacterStats;
				// The Contains check keeps each flanker in the list once and fires OnBeginFlanking
				// only when it is first added.
				if (otherCharacterStats != null && !m_flankers.Contains(otherCharacterStats))
				{
					m_flankers.Add(otherCharacterStats);
					otherCharacterStats.OnBeginFlanking.Trigger(combatant.gameObject, this.gameObject);
				}

				CharacterStats newEnemyStats = newEnemy.CharacterStats;
				if (newEnemyStats != null && !m_flankers.Contains(newEnemyStats))
				{
					m_flankers.Add(newEnemyStats);
					newEnemyStats.OnBeginFlanking.Trigger(newEnemy.gameObject, this.gameObject);
				}

				// The Flanked affliction is added only if it is not already present, so repeated
				// pairs do not stack it.
				if (!this.StatusEffectManager.HasStatusEffect(GlobalReferencesGameData.Instance.FlankedAffliction))
				{
					this.StatusEffectManager.AddNewEffect(GlobalReferencesGameData.Instance.FlankedAffliction, null);
				}
			}
		}

		private void CheckToRemoveFlanked(AIController oldEnemy)
		{
			if (m_aiController == null)
			{
				return;
			}

			// The departing enemy is dropped first, so it is left out of the pairing checks below.
			m_flankers.Remove(oldEnemy.CharacterStats);

			// Below the threshold, ClearFlanking ends flanking for every remaining flanker at
			// once.
			if (m_aiController.ThreatenedBy.Count < this.EnemiesNeededToFlank)
			{
				this.ClearFlanking();
				return;
			}

			// cleanup destroyed combatants
			for (int i = m_flankers.Count - 1; i >= 0; i--)
			{
				if (m_flankers[i] == null)
				{
					m_flankers.RemoveAt(i);
				}
			}

			// remove any flankers that aren't in a valid flank position
			for (int i1 = m_flankers.Count - 1; i1 >= 0; i1--)
			{
				bool flanking = false;
				for (int i2 = m_flankers.Count - 1; i2 >= 0; i2--)
				{
					if (i1 == i2)
					{
						continue;
					}

					if (EnemiesNeededToFlank > 1 && GameUtilities.AreAttackersOnOppositeSidesOfTarget(m_flankers[i1].gameObject, m_flankers[i2].gameObject, this.gameObject) == false)
					{
						continue;
					}

					flanking = true;
					break;
				}

				if (!flanking)
				{
					CharacterStats characterStatsAlly = m_flankers[i1];
					if (characterStatsAlly != null)
					{
						characterStatsAlly.OnEndFlanking.Trigger(characterStatsAlly.gameObject, this.gameObject);
					}
					m_flankers.RemoveAt(i1);
				}
			}

			// With no flankers left, the affliction is removed as well.
			if (m_flankers.Count == 0)
			{
				this.ClearFlanking();
			}
		}

		/// <summary>
		/// Removes the Flanked affliction, fires OnEndFlanking for each remaining non-null flanker,
		/// then empties the list.
		/// </summary>
		private void ClearFlanking()
		{
			this.StatusEffectManager.ClearStatusEffectsByGameData(GlobalReferencesGameData.Instance.FlankedAffliction);
			for (int i1 = 0; i1 < m_flankers.Count; i1++)
			{
				CharacterStats characterStatsAlly = m_flankers[i1];
				if (characterStatsAlly != null)
				{
					characterStatsAlly.OnEndFlanking.Trigger(characterStatsAlly.gameObject, this.gameObject);
				}
			}
			m_flankers.Clear();
		}

		private void TrapCooldownTimerUpdate(float seconds)
		{
			if (m_trapCooldownTimers.Count == 0)
			{
				return;
			}

			// The keys are copied because updating or removing dictionary entries while
			// enumerating it would throw. Example: with 0.5 seconds elapsed, a 2.0 timer becomes
			// 1.5 and a 0.3 timer is removed.
			List<int> triggerIds = new List<int>(m_trapCooldownTimers.Keys);
			foreach (int id in triggerIds)
			{
				float time = m_trapCooldownTimers[id];
				time -= seconds;
				if (time <= 0.0f)
				{
					m_trapCooldownTimers.Remove(id);
				}
				else
				{
					m_trapCooldownTimers[id] = time;
				}
			}
		}

		public virtual void PreSave()
		{
		}

		public virtual void PostLoad()
		{
			HandleAttackMeleeAttachment(false);
		}

		public Guid GetUniqueID()
		{
			// Returns Guid.Empty when the object has no InstanceID component.
			InstanceID instanceID = GetComponent<InstanceID>();
			if (instanceID != null)
			{
				return instanceID.GetUniqueID();
			}
			return Guid.Empty;
		}

		public GameObject GetStatusEffectTargetGameObject()
		{
			return this.gameObject;
		}

		public StatusEffectManager StatusEffectManager
		{
			get
			{
				// Work around errors about lifecycle issues when the use case should be legit.
				if (m_statusEffectManager == null)
				{
					m_statusEffectManager = ResourceManager.GetOrAddComponent<StatusEffectManager>(gameObject);
					if (m_statusEffectManager != null && m_statusEffectManager.OnStatusEffectsChanged != null)
					{
						m_statusEffectManager.OnStatusEffectsChanged.Subscribe(this.HandleStatusEffectsChanged);
					}
				}

				return m_statusEffectManager;
			}
		}

		/// <summary>
		/// The character is immune if any of three checks passes: an affliction immunity matching
		/// the data's affliction type, an Immunity effect whose filter keywords the data has, or an
		/// InverseKeywordImmunity effect whose keyword the data lacks.
		/// </summary>
		public bool IsImmune(StatusEffectGameData statusEffectData)
		{
			AfflictionComponent afflictionComp = statusEffectData.GetComponent<AfflictionComponent>();
			if (afflictionComp != null && StatusEffectManager.HasStatusEffect(StatusEffectType.AfflictionImmunity, StatusEffectUtility.GetStatusEffectAfflictionTypePredicate(afflictionComp.AfflictionType)))
			{
				return true;
			}

			// The shared list is cleared before each fill, because an early return above can leave
			// it holding entries from the last check.
			s_statusEffectInstances.Clear();
			StatusEffectManager.FindStatusEffectsByType(StatusEffectType.Immunity, s_statusEffectInstances);

			int numInstances = s_statusEffectInstances.Count;
			for (int i = 0; i < numInstances; ++i)
			{
				StatusEffectInstance instance = s_statusEffectInstances[i];
				if (statusEffectData.HasKeyword(instance.GameData.AttackFilter.Keywords))
				{
					return true;
				}
			}

			s_statusEffectInstances.Clear();
			StatusEffectManager.FindStatusEffectsByType(StatusEffectType.InverseKeywordImmunity, s_statusEffectInstances);

			numInstances = s_statusEffectInstances.Count;
			for (int i = 0; i < numInstances; ++i)
			{
				StatusEffectInstance instance = s_statusEffectInstances[i];
				if (statusEffectData.HasKeyword(instance.GameData.KeywordValue) == false)
				{
					return true;
				}
			}

			s_statusEffectInstances.Clear();

			return false;
		}

		/// <summary>
		/// Adds this character's stats game data object to the caller's list.
		/// </summary>
		public void GetDataObjects(List<OEIFormats.IDataObject> dataObjects)
		{
			dataObjects.Add(this.CharacterStatsData.Data);
		}
	}
}
