/*
 * Runs the per-frame upkeep for a character and manages the class, level and resource data on this
 * partial CharacterStats. Each frame, OnyxUpdate counts down the post-combat reset timer, advances
 * time-based effects, shows level-up and fatigue feedback, keeps required modal abilities on, and
 * sets the attack-advantage cursor. Class levels live in m_allClassLevelData, keyed by class;
 * level, health, power pool size and power level are all derived from it. PerEncounterResetTimer
 * is shared state: ConsumeClassAbilityPoolPoints arms it, OnyxUpdate runs it down outside combat,
 * and ResetPerEncounter zeroes it. Interrupt feeds StartRecovery and AdjustRemainingRecovery,
 * which set the recovery timer and notify the tactical event order.
 */
using OEIFormats.FlowCharts;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Game.AI;
using Game.GameData;
using Game.UI;
using Onyx;
using Newtonsoft.Json;

namespace Game
{
	/// <summary>
	/// This component maintains the character's core data, including attributes, skills, inventory, and spells.
	/// </summary>
	public partial class CharacterStats :
		OnyxBehavior,
		IPersistentData,
		IPersistentDataJson,
		IDisplayName,
		IGender,
		IAbilityTooltipContent,
		IStatusEffectTarget,
		IAttacker,
		IHasCharacterClasses,
		IGameDataSelectionListener,
		IGameDataOwner,
		IIcon,
		IUniqueID
	{

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			UpdateDetection(Time.deltaTime);
			TrapCooldownTimerUpdate(Time.deltaTime);

			// The countdown runs only outside combat and only while the timer is positive.
			// ConsumeClassAbilityPoolPoints arms it, so spending pool points schedules a reset
			// once combat has ended.
			if (!GameState.InCombat
				&& PerEncounterResetTimer > 0)
			{
				AttackIntroState attackIntroState = null;
				if (m_aiController != null
					&& m_aiController.BehaviorStack.BehaviorCount > 0
					&& !m_health.IsDeadOrUnconscious)
				{
					attackIntroState = m_aiController.BehaviorStack.CurrentBehavior.CurrentState as AttackIntroState;
				}

				// The timer pauses while the current AI state is an attack intro with time left.
				// With no AI controller, an empty behavior stack or a dead or unconscious
				// character, attackIntroState stays null and the countdown proceeds.
				if (attackIntroState == null || attackIntroState.GetRemainingTime() <= 0)
				{
					PerEncounterResetTimer -= Time.deltaTime;
					if (PerEncounterResetTimer <= 0)
					{
						ResetPerEncounter();
					}
				}
			}

			// Time-based effects do not advance while this character's controller is in tactical
			// combat.
			if (!TacticalModeManager.IsInTacticalCombat(m_aiController))
			{
				OnTimeElapsed(Time.deltaTime);
			}

			// m_notifyLevelUpAt is compared against real time since startup, so game-time scaling
			// does not delay the check. The effect also waits until no UI window is showing.
			if (!GameState.InCombat
				&& IsPartyMember
				&& Time.realtimeSinceStartup >= m_notifyLevelUpAt)
			{
				if (LevelUpAvailable() && !SingletonBehavior<UIWindowManager>.Instance.AnyWindowShowing())
				{
					PlayLevelUpEffect();
				}
			}

			// s_PlayFatigueSoundWhenNotLoading is static, so the first instance that sees no
			// loading and no active interstitial window handles the sounds for the whole party and
			// clears the flag for every instance.
			if (s_PlayFatigueSoundWhenNotLoading &&
				UISingletonHudWindow<UIInterstitialManager>.Instance != null &&
				!UISingletonHudWindow<UIInterstitialManager>.Instance.WindowActive() &&
				!GameState.IsLoading)
			{
				var fatiguedMembers = SingletonBehavior<PartyManager>.Instance.GetActivePrimaryPartyMembers();
				if (fatiguedMembers != null)
				{
					var members = new List<PartyMember>();
					CharacterStats cs = null;
					foreach (PartyMember member in fatiguedMembers)
					{
						if (member == null)
						{
							continue;
						}

						cs = member.GetComponent<CharacterStats>();
						if (cs != null && cs.GetFatigueLevel() != FatigueLevel.None)
						{
							members.Add(member);
						}
					}
					// Picks random fatigued members without repeats. The loop ends when the list
					// is empty or TravelFatigueSoundTimer is above zero, so if playing a sound
					// raises that timer, only one sound plays.
					while (members.Count > 0 && AfflictionData.Instance.TravelFatigueSoundTimer <= 0)
					{
						PartyMember member = OEIRandom.Element(members);
						PlayPartyMemberFatigueSound(member);
						members.Remove(member);
					}
					if (members != null)
					{
						members.Clear();
						members = null;
					}
				}

				s_PlayFatigueSoundWhenNotLoading = false;
			}

			IList<GenericAbility> listGenericAbility = AbilityList.Abilities;
			int count = listGenericAbility.Count;
			for (int i = 0; i < count; ++i)
			{
				GenericAbility ability = listGenericAbility[i];
				GenericAbilityGameData d = ability.GenericAbilityData;
				if (d.IsModal)
				{
					ModalGroupGameData modalGroup = d.ModalGroup;
					// A ready ability whose modal group must be active is pushed onto the modal
					// stack only when no ability of that group is active or queued. This keeps the
					// group switched on without queuing duplicates.
					if (m_aiController != null &&
						modalGroup.MustBeActive &&
						GetActiveModal(modalGroup) == null &&
						!m_aiController.ModalStack.IsAbilityQueued(modalGroup) &&
						ability.Ready)
					{
						ability.HideActivateEffects();
						m_aiController.ModalStack.Push(ability);
					}
				}
			}
			// The cursor check runs only for the selected party member with equipment while the
			// cursor is over a character, because it needs the primary attack.
			if (IsPartyMember &&
				GameCursor.CharacterUnderCursor &&
				m_equipment && // Not all CharacterStats have equipment.
				SingletonBehavior<PartyManager>.Instance.IsSelectedPartyMember(m_partyMember))
			{
				for (int i = 0; i < count; ++i)
				{
					FlankingAbility attackAdvantageAbility =
						listGenericAbility[i] as FlankingAbility;
					if (attackAdvantageAbility != null)
					{
						// The first flanking ability that can sneak attack the hovered character
						// decides the result. The cursor is upgraded only if it was the plain
						// Attack cursor, but the player flag is set either way.
						if (attackAdvantageAbility.CanSneakAttackEnemy(GameCursor.CharacterUnderCursor, m_equipment.PrimaryAttack))
						{
							if (GameCursor.DesiredCursor == GameCursor.CursorType.Attack)
							{
								GameCursor.DesiredCursor = GameCursor.CursorType.AttackAdvantage;
							}
							GameState.PlayerCharacter.WantsAttackAdvantageCursor = true;
							break;
						}
					}
				}
			}
		}

		#region Class and Level
		/// <summary>
		/// A creature type takes precedence over classes. Otherwise, base health and per-level
		/// health are averaged over the classes. Example: two classes with MaxHealth 40 and 30 and
		/// HealthPerLevel 10 and 6 give 35 and 8; at level 5 the result is 35 + (5 - 1) * 8 = 67.
		/// Level 1 gets no per-level bonus.
		/// </summary>
		private void RecalculateBaseMaxHealthFromClass(StatBreakdown breakdown = null)
		{
			// The dirty flag is cleared before recalculating, so any later change must set it
			// again to force a new recalculation.
			m_baseMaxHealthFromClassDirty = false;

			float baseMaxHealth;
			float healthPerLevel;
			int classCount = this.GetClassCount();

			if (!DataObject.IsNullOrEmpty(CreatureType))
			{
				baseMaxHealth = CreatureType.BaseStats.MaxHealth;
				healthPerLevel = CreatureType.BaseStats.HealthPerLevel;
			}
			else if (classCount == 0)
			{
				baseMaxHealth = 0f;
				healthPerLevel = 0f;
			}
			else
			{
				baseMaxHealth = 0f;
				healthPerLevel = 0f;

				foreach (CharacterClassGameData characterClass in GetClasses())
				{
					if (!DataObject.IsNullOrEmpty(characterClass))
					{
						baseMaxHealth += characterClass.BaseStats.MaxHealth;
						healthPerLevel += characterClass.BaseStats.HealthPerLevel;
					}
				}

				// The sum is divided by classCount even if some entries were skipped as empty
				// above.
				baseMaxHealth /= classCount;
				healthPerLevel /= classCount;
			}

			// The breakdown's base label is replaced with the class title only when a title string
			// ID exists (non-negative).
			if (breakdown != null && this.GetClassTitleStringID() >= 0)
			{
				breakdown.OverrideBaseValueString = CharacterClassTitle;
			}

			m_baseMaxHealthFromClass = StatBreakdown.SetBaseValue(breakdown, baseMaxHealth);
			m_baseMaxHealthFromClass.Add(
				StatBreakdown.AddAdditiveBonus(breakdown, ((Level - 1) * healthPerLevel), StringTableType.Gui, 373, StatBreakdown.AdditiveStage.AddPreMultiply),
				StatBreakdown.AdditiveStage.AddPreMultiply);
		}

		/// <summary>
		/// The class-derived value is cached, but it is recomputed when dirty or when a breakdown
		/// is passed, so the breakdown receives every step. The difficulty multiplier is applied on
		/// every call rather than cached.
		/// </summary>
		protected float GetBaseMaxHealth(StatBreakdown breakdown = null)
		{
			if (m_baseMaxHealthFromClassDirty || breakdown != null)
			{
				RecalculateBaseMaxHealthFromClass(breakdown);
			}

			AdjustedValue health = m_baseMaxHealthFromClass;
			health.Multiply(
				StatBreakdown.AddMultiplicativeBonus(
					breakdown,
					CharacterStatsUtility.GetDifficultyHealthMult(IsPartyMember),
					GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty)));

			// The result is never below 1, even with no classes and no creature type (base 0).
			return Mathf.Max(1, health);
		}
		#endregion

		#region Power Points
		public int GetPowerPointsUsed(CharacterClassGameData characterClass)
		{
			int pointsUsed = 0;
			// A class with no entry counts as zero points used.
			AbilityPoolPointsUsed.TryGetValue(characterClass, out pointsUsed);
			return pointsUsed;
		}

		public void ConsumeClassAbilityPoolPoints(CharacterClassGameData characterClass, int numPoints)
		{
			AddClassAbilityPoolPoints(characterClass, -numPoints);
			// Spending points arms the post-combat timer that eventually calls ResetPerEncounter.
			PerEncounterResetTimer = GlobalGameSettingsGameData.Instance.PostCombatRefreshTime;
		}

		/// <summary>
		/// The dictionary stores points used, not points left, so a positive numPoints restores
		/// points and a negative one spends them. The result is clamped to [0, max]. Example: 2
		/// used, max 4, consume 3 → 2 - (-3) = 5 → clamped to 4. A class with no entry starts from
		/// 0.
		/// </summary>
		public void AddClassAbilityPoolPoints(CharacterClassGameData characterClass, int numPoints)
		{
			int existingPointsValue;
			if (AbilityPoolPointsUsed.TryGetValue(characterClass, out existingPointsValue))
			{
				AbilityPoolPointsUsed[characterClass] =
					Mathf.Clamp(
						existingPointsValue - numPoints,
						0,
						Mathf.Min(new int[] { GetMaxPowerPoolPoints(characterClass) }));

				OnPowerPoolChanged.Trigger(characterClass);
			}
			else
			{
				AbilityPoolPointsUsed[characterClass] =
					Mathf.Clamp(
						0 - numPoints,
						0,
						Mathf.Min(new int[] { GetMaxPowerPoolPoints(characterClass) }));

				OnPowerPoolChanged.Trigger(characterClass);
			}
		}

		/// <summary>
		/// Gets the max power pool points for the class (based on current power level of the class)
		/// </summary>
		public int GetBaseMaxPowerPoolPoints(CharacterClassGameData characterClass)
		{
			var classPowerLevel = this.GetClassPowerLevel(characterClass);

			var powerLevelArray = CharacterProgressionGameData.Instance.BaseMaxPowerPoolByPowerLevel;
			// The power level is clamped into the table's range, so levels past the end use the
			// last entry and negative ones use the first.
			return powerLevelArray[Mathf.Clamp(classPowerLevel, 0, powerLevelArray.Count - 1)];
		}

		/// <summary>
		/// Gets the max power pool points for the class (based on current power level of the class and all relevant status effect bonuses)
		/// </summary>
		public int GetMaxPowerPoolPoints(CharacterClassGameData characterClass, StatBreakdown breakdown = null)
		{
			int maxPoints = StatBreakdown.SetBaseValue(breakdown, GetBaseMaxPowerPoolPoints(characterClass));
			// Status effects of type AbilityPowerPoolMaximum, filtered to this class, add to the
			// base. They are cast to int, so fractional bonuses are truncated.
			maxPoints += ((int)StatusEffectManager.CalculateValueForStat(StatusEffectType.AbilityPowerPoolMaximum, new StatusEffectQueryParams { Class = characterClass }, breakdown));

			return maxPoints;
		}

		public OnyxInt GetClassPowerPoolPointsAvailable(CharacterClassGameData characterClass)
		{
			// IgnoreResourceLimits short-circuits to infinity before any per-class data is read.
			if (GameState.Instance.IgnoreResourceLimits)
			{
				return OnyxInt.PositiveInfinity;
			}

			// The maximum is computed live here, while used points were clamped against the
			// maximum at spend time.
			return GetMaxPowerPoolPoints(characterClass) - GetPowerPointsUsed(characterClass);
		}

		public void ResetClassAbilityPoolPoints()
		{
			AbilityPoolPointsUsed.Clear();
			// Fires a single change event with the Empty class instead of one event per class.
			OnPowerPoolChanged.Trigger(CharacterClassGameData.Empty);
		}

		public void ResetSpellCastCounts()
		{
			foreach (KeyValuePair<CharacterClassGameData, IntArray> spellCast in SpellCastsUsed)
			{
				// Zeroes every circle of every class and fires one event per circle, using 1-based
				// circle numbers.
				for (int circle = 0; circle < spellCast.Value.Length; circle++)
				{
					spellCast.Value[circle] = 0;
					OnSpellcastsChanged.Trigger(spellCast.Key, circle + 1);
				}
			}
		}
		#endregion

		#region Empower
		public void ResetEmpower()
		{
			m_empowerUsedPerEncounterCount = 0;
		}

		/// <summary>
		/// Decrements the pool and counts the use for this encounter. ResetEmpower clears only the
		/// encounter count, not EmpowerPoints.
		/// </summary>
		public void ComsumeEmpowerPoint()
		{
			EmpowerPoints--;
			m_empowerUsedPerEncounterCount++;
		}
		#endregion

		public void ResetPerEncounter()
		{
			GlobalGameSettingsGameData globalSettings = GlobalGameSettingsGameData.Instance;

			// Power pool and spell casts are reset only when the global settings make them
			// per-encounter resources. Empower usage is reset in every case.
			if (globalSettings.GetPowerPoolUsageType()
				== ConsumableUsageType.PerEncounter)
			{
				ResetClassAbilityPoolPoints();
			}

			if (globalSettings.GetSpellUsageType() == ConsumableUsageType.PerEncounter)
			{
				ResetSpellCastCounts();
			}

			ResetEmpower();

			// Zeroing the timer stops the countdown in OnyxUpdate until points are consumed again.
			PerEncounterResetTimer = 0;
		}

		public void ClearClassLevelData()
		{
			// Each entry is cleared but its class key is kept, so GetClasses then reports nothing
			// for those entries through HasClass.
			foreach(var kvp in m_allClassLevelData)
			{
				kvp.Value.Clear();
			}
			RecalculateCharacterLevel();
		}

		/// <summary>
		/// Returns the live dictionary, not a copy, so edits by callers change this character
		/// directly.
		/// </summary>
		public Dictionary<CharacterClassGameData, CharacterClassLevelData> GetAllClassLevelData()
		{
			return m_allClassLevelData;
		}

		public int GetClassPowerPoints(CharacterClassGameData characterClass)
		{
			CharacterClassLevelData classLevelData;
			return characterClass != null && m_allClassLevelData.TryGetValue(characterClass, out classLevelData) ? classLevelData.GetClassPowerPoints() : 0;
		}

		/// <summary>
		/// Returns one shared buffer that is cleared and refilled on each call. A caller holding
		/// the list sees it change on the next call. Order follows dictionary enumeration.
		/// </summary>
		public List<CharacterClassGameData> GetClasses()
		{
			if (m_getClassesBuffer == null)
			{
				m_getClassesBuffer = new List<CharacterClassGameData>();
			}
			else
			{
				m_getClassesBuffer.Clear();
			}

			foreach(var kvp in m_allClassLevelData)
			{
				if (kvp.Value.HasClass())
				{
					m_getClassesBuffer.Add(kvp.Key);
				}
			}

			return m_getClassesBuffer;
		}

		public void CopyClassLevelData(Dictionary<CharacterClassGameData, CharacterClassLevelData> classLevelData)
		{
			// The existing data is cleared before copying. Afterwards the character level and the
			// cached class title ID are recomputed from the new data.
			m_allClassLevelData.Clear();
			classLevelData.DeepCopyTo(m_allClassLevelData);
			RecalculateCharacterLevel();
			m_classTitleStringID = this.GetClassTitleStringID();
		}

		public void CopyClassLevelData(CharacterStats stats)
		{
			CopyClassLevelData(stats.m_allClassLevelData);
		}
		#region Level Management
		public void SetClassData(CharacterClassGameData characterClass, CharacterSubClassGameData characterSubClass, int classLevel)
		{
			// The subclass is set before the level. SetSubclass does nothing when the class has no
			// entry yet.
			SetSubclass(characterClass, characterSubClass);
			SetClassLevel(characterClass, classLevel);
		}

		public void SetSubclass(CharacterClassGameData characterClass, CharacterSubClassGameData characterSubClass)
		{
			CharacterClassLevelData levelData;
			// With no entry for the class, the subclass is dropped silently.
			if(m_allClassLevelData.TryGetValue(characterClass, out levelData))
			{
				levelData.CharacterSubClass = characterSubClass;
			}
		}

		/// <summary>
		/// Clears all abilities and skills and resets the character to a lower level
		/// </summary>
		public void DownlevelCharacter(int level)
		{
			// This is most certainly a hack - is dedicated respec code a better approach?
			if (level >= Level)
			{
				// Only lowers the level; equal or higher targets leave the character untouched.
				return;
			}

			// Drops every class to level 1, then sets experience to the threshold for the target
			// level. The character then has enough experience to level back up to that level.
			SetCharacterLevel(1);
			Experience = CharacterStatsUtility.ExperienceNeededForLevel(level);

			// The chanter trait is captured before abilities are cleared, so its learned phrases
			// can be copied onto the trait that RefreshLevel1Abilities grants again.
			ChanterTrait chanterTrait = AbilityList.FindAbilityByType<ChanterTrait>();

			// Remove all abilities (including the Level 1 class subclass ability
			// for now. We'll grant it back if necessary at the end of the function)
			ClearAllAbilities(true/*removeLevel1*/);

			// Only the mutable subtype has skills that can be reset here.
			CharacterStatsMutable statsMutable = this as CharacterStatsMutable;
			if (statsMutable != null)
			{
				statsMutable.ResetAllSkills();
			}

			RefreshLevel1Abilities();
			AbilityList.RemoveTemporaryAbilities();

			ChanterTrait currentChanterTrait = AbilityList.FindAbilityByType<ChanterTrait>();
			if (currentChanterTrait != null && chanterTrait != null)
			{
				// We need to restore the Chanters Known list to what they knew
				// previously.
				currentChanterTrait.PhrasesKnownLevel1.AddRange(chanterTrait.PhrasesKnownLevel1);
				currentChanterTrait.PhrasesKnown.AddRange(chanterTrait.PhrasesKnownLevel1);
			}

			AnimalCompanionManager acm = base.GetComponent<AnimalCompanionManager>();
			if (acm != null)
			{
				acm.ResetAbilitiesToLevel1();
			}
		}

		private bool BackOutMostRecentAbility(List<ClassProgressionTableGameData> progressionTables)
		{
			return false;
		}


		/// <summary>
		/// Sets the level on all classes (adding or removing abilities as necessary)
		/// </summary>
		public void SetCharacterLevel(int level)
		{
			// Applies the same level to every class that currently has one. Entries without a
			// class are skipped.
			foreach(var kvp in m_allClassLevelData)
			{
				if (kvp.Value.HasClass())
				{
					SetClassLevel(kvp.Key, level);
				}
			}
		}
		/// <summary>
		/// Moves one level at a time so each step's gains or losses are applied. Example: from 3 to
		/// 5 it calls IncrementClassLevel twice; from 5 to 2 it calls DecrementClassLevel three
		/// times.
		/// </summary>
		public void SetClassLevel(CharacterClassGameData characterClass, int level)
		{
			int currentLevel = GetClassLevel(characterClass);
			
			if (level > currentLevel)
			{
				for (int i = currentLevel; i < level; ++i)
				{
					IncrementClassLevel(characterClass);
				}
			}
			else if (level < currentLevel)
			{
				for (int i = currentLevel; i > level; --i)
				{
					DecrementClassLevel(characterClass);
				}
			}
		}

		public bool HasSubClass(CharacterSubClassGameData characterSubClass)
		{
			// Matches only when the subclass belongs to an entry that still has a class.
			foreach(var kvp in m_allClassLevelData)
			{
				if (kvp.Value.CharacterSubClass == characterSubClass && kvp.Value.HasClass())
				{
					return true;
				}
			}

			return false;
		}

		public int GetClassLevel(CharacterClassGameData characterClass)
		{
			CharacterClassLevelData levelData;
			if(m_allClassLevelData.TryGetValue(characterClass, out levelData))
			{
				return levelData.GetClassLevel();
			}

			// Classes with no entry report level 0.
			return 0;
		}
		#endregion // Level Management
		#region Power Level Management
		/// <summary>
		/// Gets any additional status effect power level
		/// </summary>
		public Int32 GetStatusEffectPowerLevelBonuses()
		{
			return (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.PowerLevel, null);
		}

		/// <summary>
		/// Gets calculated power level given an attack.
		/// </summary>
		public Int32 GetRelatedPowerLevel(AttackBase attack, Boolean empowered = false)
		{
			// The triggering ability wins over the ability origin. Empowered and shape adjustment
			// are read from the attack itself; with neither ability set, the result is 0.
			if (attack != null)
			{
				if (attack.TriggeringAbility != null)
				{
					return GetRelatedPowerLevel(attack.TriggeringAbility, attack.Empowered, attack.ShapeAdjust);
				}
				else if (attack.AbilityOrigin != null)
				{
					return GetRelatedPowerLevel(attack.AbilityOrigin, attack.Empowered, attack.ShapeAdjust);
				}
			}
			return 0;
		}

		/// <summary>
		/// Gets calculated power level given an GenericAbility.
		/// </summary>
		public Int32 GetRelatedPowerLevel(GenericAbility ability, Boolean empowered = false, Single shapeAdjust = 1.0f)
		{
			if (ability != null)
			{
				return GetRelatedPowerLevel(ability.GenericAbilityData, empowered, shapeAdjust);
			}
			return 0;
		}

		/// <summary>
		/// Gets calculated power level given an GenericAbilityGameData..  Does not check NotScaled bool.
		/// </summary>
		public Int32 GetRelatedPowerLevel(GenericAbilityGameData ability, Boolean empowered, Single shapeAdjust = 1.0f)
		{
			if (ability != null)
			{
				Int32 powerLevel = 0;
				// Never-scaling abilities return 0 with no bonuses. Default scaling starts from
				// the class power level; any other scaling type starts from 0 but still receives
				// the status, empower and shaping bonuses below.
				if (ability.PowerLevelScaling.ScalingType == ScalingType.Never)
				{
					return powerLevel;
				}

				if (ability.PowerLevelScaling.ScalingType == ScalingType.Default)
				{
					powerLevel = this.GetClassPowerLevel(ability.AbilityClass);

					// Power level can only go to 0 if there is no class. In that case, figure out what the "class index"
					//  for that character is.
					if (DataObject.IsNullOrEmpty(ability.AbilityClass) &&
						powerLevel == 0)
					{
						// With no ability class, the base power level comes from the progression
						// table using the character's overall level.
						powerLevel = CharacterProgressionGameData.Instance.GetClassPowerLevel(false, Level);
					}
				}

				// StatusEffect computations for PowerLevels is 'closer to home'.
				powerLevel += (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.PowerLevel, new StatusEffectQueryParams { Class = ability.AbilityClass, KeywordSource = ability }, null);

				// Empower gives some extra bonus.
				if (empowered)
					powerLevel += GlobalGameSettingsGameData.Instance.CombatSettingsComponent.EmpowerLevelBonus;

				// Shaping gives some bonus depending the range it is shaped.
				powerLevel += AttackUtils.GetPowerLevelBonusFromSpellShaping(shapeAdjust);

				return powerLevel;
			}
			return 0;
		}

		#endregion
		#region Duration
		public AdjustedValue AdjustDuration(AdjustedValue duration, StatBreakdown breakdown = null)
		{
			// The duration multiplier appears in the breakdown under the Intellect attribute
			// label.
			return duration.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, StatEffectDurationMultiplier, StringTableType.Gui, GuiStringTable.GetAttributeTypeID(AttributeType.Intellect)));
		}

		public AdjustedValue AdjustDuration(AdjustedValue duration, AttackBase attack, StatBreakdown breakdown = null)
		{
			// A null attack is passed on as a null ability, which still gets the normal duration
			// scaling.
			return AdjustDuration(duration, attack == null ? null : attack.AbilityOrigin, breakdown);
		}

		public AdjustedValue AdjustDuration(AdjustedValue duration, GenericAbility ability, StatBreakdown breakdown = null)
		{
			// Durations from consumable-origin abilities are returned unchanged.
			if (ability != null && ability.ConsumableOrigin != null)
			{
				// Consumable effects are not effected by any stat ability.
				return duration;
			}

			return AdjustDuration(duration, breakdown);
		}

		public AdjustedValue AdjustDurationWithAdditionalEffect(AdjustedValue duration, StatusEffectType statusEffectType, StatBreakdown breakdown = null)
		{
			// After the normal duration scaling, the value is multiplied by the total of the given
			// status effect type.
			return AdjustDuration(duration, breakdown).Multiply(StatusEffectManager.CalculateValueForStat(statusEffectType, breakdown));
		}

		public AdjustedValue AdjustEffectRadius(AdjustedValue radius, AttackBase attack, AttackBaseGameData attackData, StatBreakdown breakdown = null)
		{
			// The radius is scaled through its area, so an area multiplier m changes the radius by
			// sqrt(m). Example: radius 2 with a 1.21 area multiplier gives area 4.84 and radius
			// 2.2.
			float areaRadiusSquared = (float)(radius * (float)radius);
			AdjustedValue areaRadiusSquaredAdjusted = areaRadiusSquared;
			areaRadiusSquaredAdjusted = AdjustEffectArea(areaRadiusSquaredAdjusted, attack, attackData, breakdown);
			return Mathf.Sqrt(areaRadiusSquaredAdjusted);
		}

		public AdjustedValue AdjustEffectArea(AdjustedValue area, AttackBase attack, AttackBaseGameData attackData, StatBreakdown breakdown = null)
		{
			// The stat-based area multiplier is skipped only for attacks whose ability came from a
			// consumable. The AoEMult status multiplier below applies to every attack.
			if (attack == null || attack.AbilityOrigin == null || attack.AbilityOrigin.ConsumableOrigin == null)
			{
				// Consumable effects are not effected by any stat ability.
				area.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, StatEffectAreaMultiplier, StringTableType.Gui, GuiStringTable.GetAttributeTypeID(AttributeType.Intellect)));
			}
			area.Multiply(StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.AoEMult, attackData, breakdown));
			return area;
		}
		#endregion
		#region Equipment Lock
		public void LockEquipment()
		{
			// The lock is a counter, so nested locks need an equal number of unlocks.
			m_EquipmentLock++;
		}

		public void UnlockEquipment()
		{
			// Extra unlocks stop at zero rather than going negative.
			if (m_EquipmentLock > 0)
			{
				m_EquipmentLock--;
			}
		}
		#endregion
		#region CharacterData

		public CoreData GetCopyOfCoreData()
		{
			CoreData data = new CoreData();
			data.CharacterLevel = Level;

			// Deep copy to ensure it doesn't get tainted by live data.
			m_allClassLevelData.DeepCopyTo(data.AllClassLevelData);
			data.Gender = CustomGameDataLookup.GetGenderDataObject(Gender);
			data.Race = RaceData;
			data.Subrace = SubraceData;
			data.Culture = Culture;
			data.Speaker = Speaker;
			data.Background = Background;
			data.IsPlayerCharacter = GetComponent<Player>() != null;
			// A hired adventurer here means any character that is neither the player nor has a
			// CompanionInstanceID.
			data.IsHiredAdventurer = !data.IsPlayerCharacter && GetComponent<CompanionInstanceID>() == null;
			data.IsPartyMember = GetComponent<PartyMember>() != null;
			data.BaseAttributes[(int)AttributeType.Dexterity] = BaseDexterity;
			data.BaseAttributes[(int)AttributeType.Might] = BaseMight;
			data.BaseAttributes[(int)AttributeType.Resolve] = BaseResolve;
			data.BaseAttributes[(int)AttributeType.Intellect] = BaseIntellect;
			data.BaseAttributes[(int)AttributeType.Perception] = BasePerception;
			data.BaseAttributes[(int)AttributeType.Constitution] = BaseConstitution;

			IList<SkillGameData> allSkillsCustomData = CustomGameDataLookup.GetAllSkills();
			for (int i = 0; i < allSkillsCustomData.Count; ++i)
			{
				SkillGameData skillCustomData = allSkillsCustomData[i];
				// Stored skill values combine base levels with class and background bonuses.
				int finalSkillValue = GetBaseSkillLevel(skillCustomData) + GetClassBackgroundSkillBonus(skillCustomData);
				data.SkillValues.Add(skillCustomData, finalSkillValue);
			}

			// Known unlockables collect permanently held abilities, talents, known chanter phrases
			// and animal companion abilities; temporary abilities are left out.
			foreach( var ability in AbilityList.Abilities )
			{
				if ( AbilityList.HasAbilityPermanently(ability.GenericAbilityData) )
				{
					data.KnownUnlockables.Add(ability.GenericAbilityData);
				}
			}
			data.KnownUnlockables.AddRange(m_talents);

			ChanterTrait chanterTrait = AbilityList.FindAbilityByType<ChanterTrait>();
			if (chanterTrait != null)
			{
				foreach(var phrase in chanterTrait.GetKnownPhrases())
				{
					data.KnownUnlockables.Add(phrase);
				}
			}

			AnimalCompanionManager acm = ComponentUtils.GetComponent<AnimalCompanionManager>(this.gameObject);
			if (acm)
			{
				foreach (var acmAbility in acm.Abilities)
				{
					data.KnownUnlockables.Add(acmAbility);
				}
			}

			data.CharacterStatsData = (CharacterStatsGameData)CharacterStatsData;

			return data;
		}

		#endregion

		#region Equipment
		/// <summary>
		/// Unarmed attacks are prepared only for characters with race data, and never for pets. A
		/// monk-style attack is used when the class matches the improved-unarmed test or the
		/// character has the monastic ability.
		/// </summary>
		public void HandleAttackMeleeAttachment(bool removeExisting)
		{
			if (!DataObject.IsNullOrEmpty(RaceData))
			{
				// Apparently, we should never have a PrimaryAttack when we are a Pet (because we would use our
				//  owner's weapon).
				if (m_aiController && m_aiController.IsPet)
				{
					return;
				}

				AttackBaseGameData unarmedAttackData = null;
				if (this.HasClass(CharacterClassGameData.ImprovedUnarmedAttackLambda) || HasAbility(GlobalReferencesGameData.Instance.MonasticUnarmedAbility))
				{
					unarmedAttackData = GlobalReferencesGameData.Instance.MonkUnarmedAttack;
				}
				else
				{
					unarmedAttackData = GlobalReferencesGameData.Instance.NormalUnarmedAttack;
				}

				// If no unarmed attack was created, or we are told to do so, create a melee unarmed attack.
				if (m_primaryUnarmedAttack == null || removeExisting)
				{
					m_primaryUnarmedAttack = AttackManager.AllocateAttack(unarmedAttackData, gameObject);
				}

				// If no unarmed attack was created, or we are told to do so, create a melee unarmed attack.
				if (m_secondaryUnarmedAttack == null || removeExisting)
				{
					m_secondaryUnarmedAttack = AttackManager.AllocateAttack(unarmedAttackData, gameObject);
				}

				UpdateUnarmedProficiency();
			}
		}

		public void StartRecovery(AttackBase attack, float time)
		{
			RecoveryTimer = time;
			// The total is kept so AdjustRemainingRecovery can cap extensions against it.
			m_totalRecoveryTime = time;
			m_recoveringFromAttack = attack;
			SingletonBehavior<TacticalModeManager>.Instance.NotifyEventOrderChanged();
		}

		public void AdjustRemainingRecovery(float newRecoveryTime)
		{
			// Reset the timer to track the interrupt duration.
			RecoveryTimer = Mathf.Min(m_totalRecoveryTime * 2, newRecoveryTime);
			SingletonBehavior<TacticalModeManager>.Instance.NotifyEventOrderChanged();
		}

		public bool Interrupt(DamageInfo damageInfo, HitReactType interruptType, StatusEffectType statusEffectType = StatusEffectType.None)
		{
			// Returns false without side effects when the damage negates effects or the character
			// has PreventInterrupts. Concentration is checked next and, if spent, also returns
			// false.
			if (damageInfo != null && damageInfo.NegateEffects)
			{
				return false;
			}

			if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.PreventInterrupts))
			{
				return false;
			}

			if (IsPartyMember)
			{
				TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberInterrupted);
			}

			// A successful concentration check absorbs the interrupt; only a console message is
			// added, and only when damage info exists.
			if (ExpendConcentration())
			{
				if (damageInfo != null)
				{
					Console.AddBatchedMessage(Console.Format(GuiStringTable.GetTextWithLinks(2848, Gender.Neuter), CharacterStatsUtility.NameColored(this), CharacterStatsUtility.NameColored(damageInfo.Attacker)), gameObject, AttackBase.GetMessageColor(damageInfo.Attacker.GetComponent<Faction>(), GetComponent<Faction>()), damageInfo.Attack);
				}

				// If we ignored the Interrupt (by Concentration) return false.
				return false;
			}

			AdjustedValue recoveryTime = GlobalGameSettingsGameData.Instance.InterruptRecoveryTime;
			recoveryTime.Multiply(DifficultyRecoveryTimeMult);
			// A fresh interrupt uses the full recovery time. While m_interruptTimer is still
			// positive, only the excess is added. Example: 1.0 scaled recovery with 0.4 remaining
			// adds 0.6, and the timer resets to 1.0.
			if(m_interruptTimer <= 0.0f) 
			{
				m_interruptTimer = (float)recoveryTime;
			} 
			else 
			{
				float currentInterruptTimer = (float) recoveryTime; 
				recoveryTime = Mathf.Max(0.0f, recoveryTime - m_interruptTimer);
				m_interruptTimer = currentInterruptTimer;
			}

			// Ongoing recovery is extended (within the cap in AdjustRemainingRecovery); otherwise
			// a new recovery starts with no attack attached.
			if (RecoveryTimer > 0.0f)
			{
				AdjustRemainingRecovery(RecoveryTimer + (float)recoveryTime);
			}
			else
			{
				StartRecovery(null, (float)recoveryTime);
			}

			GenericAbility cancelledAction = null;
			bool interruptedGoal = false;

			if (m_aiController != null)
			{
				m_aiController.CancelAllThreatsAndDelayReengagement();
				// Threats are cancelled and re-engagement delayed before the current action is
				// dropped. The goal counts as interrupted only if a cancelled ability was
				// returned.
				if (m_aiController.CancelAndLoseCurrentAction(true, out cancelledAction))
				{
					Game.UI.UIPopcornTextManager.ShowNotice(GuiStringTable.GetText(2937), this.gameObject);
					if (cancelledAction != null)
					{
						interruptedGoal = true;
					}

					if (IsPartyMember)
					{
						UIAudioManager.Instance.Play(UIAudioEventType.ActionInterrupted);
					}
				}

				m_aiController.NotifyHitReact(interruptType);
			}


			if (damageInfo != null)
			{
				string actionName = string.Empty;
				string statusEffectName = string.Empty;
				if (interruptedGoal)
				{
					actionName = GuiStringTable.Format(1731,
						IDisplayNameUtilities.GetName(cancelledAction));
				}

				// When a status effect type is given, the message names a random matching effect
				// from the attacker. Otherwise, or if none is found, it falls back to the damage
				// info's name.
				if (statusEffectType != StatusEffectType.None)
				{
					StatusEffectManager sem = ComponentUtils.GetComponent<StatusEffectManager>(damageInfo.Attacker);
					if (sem != null)
					{
						StatusEffectInstance effect = sem.GetRandomEffectWithStatMod(statusEffectType, damageInfo);
						if (effect != null)
						{
							statusEffectName = IDisplayNameUtilities.GetName(effect);
						}
					}
				}
				if (string.IsNullOrEmpty(statusEffectName))
				{
					statusEffectName = IDisplayNameUtilities.GetName(damageInfo);
				}
				Console.AddBatchedMessage(Console.Format(GuiStringTable.GetTextWithLinks(3236, Gender.Neuter),
					   CharacterStatsUtility.NameColored(this),
					   CharacterStatsUtility.NameColored(damageInfo.Attacker),
					   actionName,
					   GuiStringTable.Format(1731, statusEffectName)), 
					gameObject, AttackBase.GetMessageColor(damageInfo.Attacker.GetComponent<Faction>(), GetComponent<Faction>()), damageInfo.Attack);
			}

			// Only when an actual ability was cancelled does the attacker's successful-interrupt
			// event fire, with the attacker and the damage info.
			if (interruptedGoal && damageInfo != null)
			{
				CharacterStats attackerStats = ComponentUtils.GetComponent<CharacterStats>(damageInfo.Attacker);
				if (attackerStats != null)
				{
					attackerStats.OnSuccessfulInterrupt.Trigger(damageInfo.Attacker, damageInfo);
				}
			}

			return true;
		}
		#endregion
		#region Abilities
		public bool HasAbility(GenericAbilityGameData abilityData)
		{
			return AbilityList.HasAbility(abilityData);
		}
		#endregion
		#region Talents
		public bool HasTalent(GenericTalentGameData talentData)
		{
			return m_talents.Contains(talentData);
		}
		#endregion
	}
}
