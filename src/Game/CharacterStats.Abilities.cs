/*
 * Manages a character's abilities and talents. It clears and re-grants progression, racial, party
 * and level-1 abilities, and adds or removes weapon proficiency abilities. It also records ability
 * use, answers script ability checks, restores resources on rest, raises attack events, reveals
 * defenses and armor, builds debug text and ticks recovery timers. RefreshProgressionAbilities
 * drives the rebuild: clear, then global abilities, then class auto-grants, then level-1 abilities
 * on respec. Proficiency removal and re-adding share m_activeProficiencyAbilities, which remembers
 * which proficiency abilities were active so they can be pushed back onto the AI modal stack.
 * Talents are applied to every ability in AbilityList when added and taken off each one when
 * removed.
 */
using UnityEngine;
using Onyx;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using Game.GameData;


namespace Game
{
    public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, IGameDataOwner, IIcon, IUniqueID
    {
        #region Utility

        /// <summary>
        /// Collects the class progression tables and removes every talent that any of them lists.
        /// It then adds the proficiencies table and removes progression-sourced abilities listed by
        /// any table. Talents are matched against the class tables only, because the proficiencies
        /// table is appended after the talent pass. With respec, abilities stamped as added at
        /// character level 1 are kept, which is what RefreshLevel1Abilities relies on.
        /// </summary>
        public void ClearAllProgressionAbilitiesAndTalents(bool respec)
        {
            List<BaseProgressionTableGameData> tables = new List<BaseProgressionTableGameData>();

            // grab the class-based progression tables.
            foreach (CharacterClassGameData character_class in GetClasses())
            {
                BaseProgressionTableGameData t = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(character_class);
                // Classes with no table, or with an empty one, contribute nothing, so their
                // talents and abilities are left in place.
                if (!t.IsNullOrEmpty())
                {
                    tables.Add(t);
                }
            }

            // kill the talents.
            for (int i = m_talents.Count - 1; i >= 0; --i)
            {
                // The outer loop runs backwards because RemoveTalent deletes from m_talents;
                // removing index i never shifts the entries still to be visited.
                for (int j = 0; j < tables.Count; ++j)
                {
                    if (tables[j].HasAbility(m_talents[i]))
                    {
                        RemoveTalent(m_talents[i]);
                        break;
                    }
                }
            }

            // HACK, what a nightmare.
            tables.Add(ProgressionTableManagerGameData.Instance.ProficienciesProgressionTable);

            // The animal companion, when this GameObject has one, clears its own progression
            // abilities separately.
            AnimalCompanionManager cm = GetComponent<AnimalCompanionManager>();
            if (cm)
            {
                cm.ClearAllProgressionAbilities();
            }

            // reset the trees.
            for (int i = AbilityList.Abilities.Count - 1; i >= 0; i = Mathf.Min(AbilityList.Abilities.Count - 1, i - 1))
            {
                // The loop walks backwards and clamps the next index to the current last entry, so
                // it stays in range if a removal shrinks the list by more than one. For example,
                // with 10 abilities at i = 9, a removal that leaves 7 makes the next i = min(6, 8)
                // = 6.
                GenericAbility ability = AbilityList.Abilities[i];

                // Chants are removed before the source and respec checks, so every Chant goes
                // regardless of where it came from.
                if (ability is Chant)
                {
                    AbilityList.Remove(ability);
                    continue;
                }

                // skip non-progression abilities
                if (ability.Source != AbilitySource.Progression)
                {
                    continue;
                }

                // The chanter trait clears its known phrases before the level-1 check, so this
                // happens even when the trait itself is kept on respec.
                if (ability is ChanterTrait)
                {
                    ChanterTrait t = ability as ChanterTrait;
                    t.ClearKnownPhrases(respec);
                }

                // checking for level1 abilities here, as they are usually included in the class, but shouldn't be cleared.
                if (respec && ability.m_characterLevelAdded == 1)
                {
                    continue;
                }

                // kill progression and manually applied abilities.
                for (int j = 0; j < tables.Count; ++j)
                {
                    // A progression-sourced ability is removed only if some table lists it;
                    // progression abilities that no table lists stay on the character.
                    if (tables[j].HasAbility(ability))
                    {
                        AbilityList.Remove(ability);
                        break;
                    }
                }
            }

            // Reactivate proficiency ability logic for melee weapons
            HandleAttackMeleeAttachment(true);

            // The proficiency cache is emptied so a later AddProficiencyAbility cannot push an
            // ability from before the reset back onto the modal stack.
            m_activeProficiencyAbilities.Clear();
        }

        /// <summary>
        /// Wipes the modal stack, the ability list and the talent list. The level-1 list survives
        /// only when keepFirstLevel is true, which leaves RefreshLevel1Abilities something to
        /// restore. m_talents is cleared directly, without calling RemoveTalent on each entry.
        /// </summary>
        public void ClearAllAbilities(bool keepFirstLevel)
        {
            if (m_aiController)
            {
                m_aiController.ModalStack.Clear();
            }

            if (!keepFirstLevel)
            {
                AbilityList.AbilitiesLevel1.Clear();
            }

            AbilityList.Clear();

            m_talents.Clear();
            // AddGlobalAbilities sets this flag back to true.
            m_hasStartingAbilities = false;
        }

        #region Progression Abilities and Assorted Character Abilities

        /// <summary>
        /// The order matters because each step builds on the last. Clearing runs first so that
        /// re-granting starts from a reduced list. Global abilities come before the class
        /// auto-grants, and level-1 abilities are restored last, only on respec, so the ones that
        /// respec kept are not added twice.
        /// </summary>
        public void RefreshProgressionAbilities(bool respec)
        {
            ClearAllProgressionAbilitiesAndTalents(respec);

            // NOTE: This intentionally comes before AddAutoGrants()
            AddGlobalAbilities();

            // NOTE: This intentionally comes after AddGlobalAbilities()
            AddNewAutoGrants();

            // NOTE: This intentionally comes after AddNewAutoGrants(); Necessary because level 1 abilities are required to be available on level 1.
            if (respec)
            {
                RefreshLevel1Abilities();
            }
        }


        /// <summary>
        /// Add the global abilities that all characters will receive regardless of class etc.
        /// </summary>
        public void AddGlobalAbilities()
        {
            // Marks that the starting abilities have been granted; ClearAllAbilities resets it.
            m_hasStartingAbilities = true;

            AddPresetAbilities();

            RefreshRacialAbilities();
        }

        public void AddPresetAbilities()
        {
            AddPartyMemberAbilities();
        }

        public void AddPartyMemberAbilities()
        {
            // We don't allow party members to start out downed anymore, so this check is safe.
            if (PartyManager.Instance.GetPartyMemberStatus(gameObject) != PartyMemberStatus.NotInParty &&
                PartyManager.Instance.GetPartyMemberType(gameObject) == PartyMemberType.Primary)
            {
                // Only party members of the Primary type get these. Second Wind is added with
                // source Attribute and god-challenge abilities with source Undefined, and the
                // HasAbility checks keep repeated calls from adding duplicates.
                if (!HasAbility(GlobalReferencesGameData.Instance.SecondWindAbility))
                {
                    AddAbility(GlobalReferencesGameData.Instance.SecondWindAbility, AbilitySource.Attribute);
                }

                // Add any global abilities enabled by a god challenge
                foreach (GodChallengeGameData godChallenge in GameState.Option.EnabledGodChallenges)
                {
                    if (!godChallenge.AddAbilityToParty.IsNullOrEmpty() && !HasAbility(godChallenge.AddAbilityToParty))
                    {
                        AbilityList.AddAbility(godChallenge.AddAbilityToParty, AbilitySource.Undefined);
                    }
                }
            }
        }

        /// <summary>
        /// We remove some abilities from party members if they're revived with the trait.
        /// </summary>
        public void RemovePartyMemberAbilities()
        {
            // we remove these abilities to keep them from happening when traits proc
            AbilityList.RemoveAbility(GlobalReferencesGameData.Instance.SecondWindAbility);

            // Remove any global abilities enabled by a god challenge
            foreach (GodChallengeGameData godChallenge in GameState.Option.EnabledGodChallenges)
            {
                // God challenges with no party ability are skipped. Removal is attempted for each
                // of the others whether or not the character currently has that ability.
                if (!godChallenge.AddAbilityToParty.IsNullOrEmpty())
                {
                    AbilityList.RemoveAbility(godChallenge.AddAbilityToParty);
                }
            }
        }

        /// <summary>
        /// The ability is added only once per ability data. If it was recorded as active when it
        /// was last removed, ActivateCachedProficiencyAbility pushes it back onto the modal stack.
        /// The unarmed proficiency is re-evaluated in every case.
        /// </summary>
        public void AddProficiencyAbility(Equippable equippable)
        {
            // if we don't have the ability yet, add it.
            if (FindAbilityInstance(equippable.EquippableGameData.ProficientAbility) == null)
            {
                GenericAbility ability = AbilityList.AddAbility(equippable.EquippableGameData.ProficientAbility, AbilitySource.WeaponOrShield);

                ActivateCachedProficiencyAbility(ability);
            }

            UpdateUnarmedProficiency();
        }

        public void RemoveProficiencyAbility(Equippable equippable)
        {
            // The proficiency is removed only when the owning equipment has no other item granting
            // it; a null OwnerEquipment removes nothing. The active state is cached before removal
            // because CacheActiveProficiencyAbility needs the live instance.
            if (equippable.OwnerEquipment != null && !equippable.OwnerEquipment.HasDuplicateProficiencies(equippable))
            {
                CacheActiveProficiencyAbility(equippable.EquippableGameData.ProficientAbility);
                AbilityList.RemoveAbility(equippable.EquippableGameData.ProficientAbility);
            }

            UpdateUnarmedProficiency();
        }

        /// <summary>
        /// The unarmed proficiency ability is present only while the primary attack is the unarmed
        /// attack and a WeaponProficiency status effect for Unarmed exists. Otherwise it is cached
        /// and removed; when the character does not have it, the cache step finds no instance and
        /// adds nothing.
        /// </summary>
        public void UpdateUnarmedProficiency()
        {
            // unarmed attack is proficient if we're using unarmed as our primary attack, and we have the status effect.
            if (PrimaryUnarmedAttack != null && PrimaryAttack == PrimaryUnarmedAttack &&
                StatusEffectManager.HasStatusEffect(StatusEffectType.WeaponProficiency, new StatusEffectQueryParams { WeaponType = WeaponType.Unarmed }))
            {
                if (FindAbilityInstance(GlobalReferencesGameData.Instance.UnarmedProficiencyAbility) == null)
                {
                    GenericAbility ability = AbilityList.AddAbility(GlobalReferencesGameData.Instance.UnarmedProficiencyAbility, AbilitySource.WeaponOrShield);

                    ActivateCachedProficiencyAbility(ability);
                }
            }
            else
            {
                CacheActiveProficiencyAbility(GlobalReferencesGameData.Instance.UnarmedProficiencyAbility);
                AbilityList.RemoveAbility(GlobalReferencesGameData.Instance.UnarmedProficiencyAbility);
            }
        }

        /// <summary>
        /// Records the ability data when the instance's IsActive flag differs from whether it is
        /// queued on the modal stack. For example, an instance that is active and not queued is
        /// recorded, while one that is active and also queued is not. Without an AI controller
        /// nothing is recorded.
        /// </summary>
        protected void CacheActiveProficiencyAbility(GenericAbilityGameData abilityData)
        {
            // do not save abilities if we aren't alive.
            if (m_aiController == null)
            {
                return;
            }

            GenericAbility a = AbilityList.FindAbilityInstance(abilityData);
            if (a != null && a.IsActive != m_aiController.ModalStack.IsAbilityQueued(a))
            {
                m_activeProficiencyAbilities.Add(abilityData);
            }
        }

        /// <summary>
        /// Only the first matching cache entry is consumed, so each recorded entry reactivates one
        /// added instance. With no AI controller the cache is left untouched.
        /// </summary>
        protected void ActivateCachedProficiencyAbility(GenericAbility ability)
        {
            // do not use abilities if we don't have an ai controller.
            if (m_aiController == null)
            {
                return;
            }

            for (int i = 0; i < m_activeProficiencyAbilities.Count; ++i)
            {
                if (ability.GenericAbilityData == m_activeProficiencyAbilities[i])
                {
                    m_aiController.ModalStack.Push(ability);
                    m_activeProficiencyAbilities.RemoveAt(i);
                    break;
                }
            }
        }

        public bool HasAbilityHistory
        {
            get
            {
                return AbilityHistory.Count > 0;
            }
        }

        /// <summary>
        /// Record the use of the specified ability by this character.
        /// </summary>
        /// <param name="ability">The used ability</param>
        public void RecordAbilityUsed(GenericAbility ability)
        {
            // Appends the ID, raises the change event and then drops the oldest entry once there
            // are more than 50, so the history holds at most 50 IDs. At 50 entries, an add makes
            // 51 and index 0 is removed, leaving 50.
            AbilityHistory.Add(ability.GetUniqueID());
            OnAbilityHistoryChanged.Trigger();

            // Trim off any old abilities
            if (AbilityHistory.Count > 50)
            {
                AbilityHistory.RemoveAt(0);
            }
        }

        /// <summary>
        /// Get the most frequently used abilities in reverse order of usage.
        /// </summary>
        /// <returns>A list of ability uniqueIDs in descending frequency of usage</returns>
        public List<Guid> GetFrequentlyUsedAbilities()
        {
            List<Guid> result = new List<Guid>();

            // GroupBy keeps the keys in order of first appearance, and OrderByDescending is a
            // stable sort, so ties stay in that order. For example, history [A, B, A, C, B, A]
            // yields A (3), B (2), C (1); [B, A] yields B before A.
            result = AbilityHistory.GroupBy(i => i)
                                   .OrderByDescending(grp => grp.Count())
                                   .Select(grp => grp.Key).ToList();

            return result;
        }

        /// <summary>
        /// Fetch the most recently used ability.
        /// </summary>
        /// <returns>uniqueID of the most recently used ability</returns>
        public Guid GetLastUsedAbility()
        {
            if (HasAbilityHistory)
            {
                // RecordAbilityUsed appends, so the last entry is the most recent use.
                return AbilityHistory[AbilityHistory.Count - 1];
            }

            return Guid.Empty;
        }
        
        /// <summary>
        /// Add new runtime abilities that haven't been added already.
        /// This is recursive so that we can use it to verify abilities
        /// for new levels as well.
        /// </summary>
        /// <param name="progressionTable"></param>
        public void AddNewUnlockables(BaseProgressionTableGameData progressionTable)
        {
            // A null table does nothing. Otherwise the table fills the list with every category
            // under the default auto-grant filter, and each entry is added with source
            // Progression.
            if (progressionTable != null)
            {
                List<UnlockableAbility> unlockables = new List<UnlockableAbility>();
                progressionTable.GetAbilities(unlockables, this, BaseProgressionTableGameData.AllCategoryFlags, BaseProgressionTableGameData.DefaultAutoGrantFilterFlags);

                foreach (UnlockableAbility unlockable in unlockables)
                {
                    BaseProgressionTableGameData.AddAbilityToCharacter(unlockable, this, AbilitySource.Progression);
                }
            }
        }

        public void AddNewAutoGrants()
        {
            foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> pair in m_allClassLevelData)
            {
                // Only class entries whose level data reports HasClass are granted, so class
                // entries without a class add nothing.
                if (pair.Value.HasClass())
                {
                    AddNewUnlockables(ProgressionTableManagerGameData.Instance.GetClassProgressionTable(pair.Key));
                }
            }
        }

        public void RefreshRacialAbilities()
        {
            // Racial abilities are removed with the same clamped reverse loop and then re-added
            // from the racial table, so repeated calls do not pile up duplicates.
            for (int i = AbilityList.Abilities.Count - 1; i >= 0; i = Mathf.Min(AbilityList.Abilities.Count - 1, i - 1))
            {
                GenericAbility ability = AbilityList.Abilities[i];
                if (ability.Source == AbilitySource.Racial)
                {
                    AbilityList.Remove(ability);
                }
            }

            BaseProgressionTableGameData racialProgressionTable = ProgressionTableManagerGameData.Instance.RacialProgressionTable;

            if (!racialProgressionTable.IsNullOrEmpty())
            {
                List<UnlockableAbility> unlockables = new List<UnlockableAbility>();
                racialProgressionTable.GetAbilities(unlockables, this, BaseProgressionTableGameData.AllCategoryFlags, BaseProgressionTableGameData.DefaultAutoGrantFilterFlags);

                foreach (UnlockableAbility unlockable in unlockables)
                {
                    BaseProgressionTableGameData.AddAbilityToCharacter(unlockable, this, AbilitySource.Racial);
                }
            }
        }

        public void RefreshLevel1Abilities()
        {
            // there was a flawed data source on party members that defaulted them to 4 Player_VS powers.
            // removing those here if they are detected.
            if (AbilityList.AbilitiesLevel1.Count >= 4)
            {
                // The four entries are removed only when they sit at the start of the list and
                // match these IDs in exactly this order; any other order or position leaves the
                // list unchanged.
                if (AbilityList.AbilitiesLevel1[0].ID == new Guid("6498a46a-15d2-45b6-89bd-a2550355f9af") &&
                    AbilityList.AbilitiesLevel1[1].ID == new Guid("fa55ed74-c4b8-4a8b-a548-bac4e7350099") &&
                    AbilityList.AbilitiesLevel1[2].ID == new Guid("d75bd92f-b77d-4b48-903e-22ce0fde1d1d") &&
                    AbilityList.AbilitiesLevel1[3].ID == new Guid("defaf578-53b7-48bf-9292-16c62fa74c59"))
                {
                    Debug.LogError("Found and removed Player_VS starting abilities from player.");
                    AbilityList.AbilitiesLevel1.RemoveRange(0, 4);
                }
            }

            for (int i = 0; i < AbilityList.AbilitiesLevel1.Count; ++i)
            {
                // skip abilities that are already added. This was causing MageClassTrait to refresh multiple times.
                if (AbilityList.HasAbility(AbilityList.AbilitiesLevel1[i]))
                {
                    continue;
                }

                // Each level-1 ability not already present is added with source Progression and
                // stamped with level 1. That stamp is what lets
                // ClearAllProgressionAbilitiesAndTalents keep it on respec.
                GenericAbility ability = AbilityList.AddAbility(AbilityList.AbilitiesLevel1[i], AbilitySource.Progression);
                // ability might be null at this point
                if (ability != null)
                {
                    ability.m_characterLevelAdded = 1;
                }
            }
        }
    #endregion

        #region Script Abilities

        /// <summary>
        /// The first instance that matches and passes the script check consumes its resources, and
        /// the method returns true. Otherwise a chanter trait that knows the phrase returns true
        /// without consuming anything.
        /// </summary>
        public bool UseAbilityForScript(GameDataObject ability)
        {
            for (int i = 0; i < AbilityList.Abilities.Count; ++i)
            {
                if (AbilityList.Abilities[i].IsInstanceOf(ability) && CanUseAbilityForScript(AbilityList.Abilities[i]))
                {
                    AbilityList.Abilities[i].ConsumeResources();
                    return true;
                }
            }

            ChanterTrait ct = AbilityList.FindAbilityByType<ChanterTrait>();
            if (ct != null)
            {
                if (ct.HasKnownPhrase(ability))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Makes the same two checks as UseAbilityForScript but consumes nothing, so it can be used
        /// to test before using.
        /// </summary>
        public bool CanUseAbilityForScript(GameDataObject ability)
        {
            for (int i = 0; i < AbilityList.Abilities.Count; ++i )
            {
                if (AbilityList.Abilities[i].IsInstanceOf(ability) && CanUseAbilityForScript(AbilityList.Abilities[i]))
                {
                    return true;
                }
            }

            ChanterTrait ct = AbilityList.FindAbilityByType<ChanterTrait>();
            if (ct != null)
            {
                if (ct.HasKnownPhrase(ability))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #endregion

        #region Ability Accessors

        public GenericAbility AddAbility(GenericAbilityGameData abilityData, AbilitySource source)
        {
            return AbilityList.AddAbility(abilityData, source);
        }

        public GenericAbility FindAbilityInstance(GenericAbilityGameData abilityPrefab)
        {
            return AbilityList.FindAbilityInstance(abilityPrefab);
        }

        #endregion

        #region Talents

        public void AddTalent(GenericTalentGameData talent)
        {
            // The talent is recorded, then applied to every ability currently in the list.
            m_talents.Add(talent);

            for (int i = 0; i < AbilityList.Abilities.Count; ++i)
            {
                talent.Apply(AbilityList.Abilities[i]);
            }
        }

        public bool RemoveTalent(GenericTalentGameData talent)
        {
            // A talent the character does not hold returns false and leaves the abilities alone;
            // otherwise the talent is removed from each current ability.
            if (m_talents.Remove(talent))
            {
                for (int i = 0; i < AbilityList.Abilities.Count; ++i)
                {
                    talent.Remove(AbilityList.Abilities[i]);
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Event Triggers

        public void HandleGameOnResting(bool isFullRestore)
        {
            // Resources are restored before OnResting fires, so handlers see the restored state;
            // analytics is reported only when its manager exists.
            RestoreResourcesFromRest(isFullRestore);

            OnResting.Trigger(gameObject, new RestEventArgs(isFullRestore));

            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.PlayerResting(isFullRestore);
            }
        }

        public void RestoreResourcesFromRest(bool isFullRestore)
        {
            // A PerEncounter setting resets on every call, while PerRest resets only when
            // isFullRestore is true. For example, a PerRest spell setting with a partial rest
            // leaves the spell cast counts as they are.
            GlobalGameSettingsGameData settings = GlobalGameSettingsGameData.Instance;

            // Spell casts and power pools restore per encounter, or only on a full rest, depending on the usage settings.
            if (((settings.GetSpellUsageType() == ConsumableUsageType.PerRest) && (isFullRestore == true)) || (settings.GetSpellUsageType() == ConsumableUsageType.PerEncounter))
            {
                ResetSpellCastCounts();
            }

            if (((settings.GetPowerPoolUsageType() == ConsumableUsageType.PerRest) && (isFullRestore == true)) || (settings.GetPowerPoolUsageType() == ConsumableUsageType.PerEncounter))
            {
                ResetClassAbilityPoolPoints();
            }

            // clear empower points, injuries and fatigue from this character on full rest.
            if (isFullRestore)
            {
                EmpowerPointsUsed = 0;
                
                for (int i = 0; i < GlobalReferencesGameData.Instance.InjuryKeywords.Count; ++i)
                {
                    StatusEffectManager.ClearStatusEffectsByKeyword(GlobalReferencesGameData.Instance.InjuryKeywords[i], false);
                }

                SetFatigueLevel(FatigueLevel.None);
            }

            // replenish health from rest (restricted by god challenges unless this is a full restore).
            if (m_health != null)
            {
                // Health regenerates on any rest unless a god challenge restricts health
                // regeneration; a full restore always regenerates it.
                if (!GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.RestrictHealthRegenerationPredicate) || isFullRestore)
                {
                    m_health.HandleGameOnResting();
                }
            }
        }

        /// <summary>
        /// Background notification that this entity is attempting to hit something
        /// </summary>
        public void TriggerWhenEntersAttack(GameObject enemy, AttackBase attack, Vector3 location)
        {
            // The event fires only when something listens. The damage info carries 0 damage, and a
            // null enemy uses the location overload of CombatEventArgs instead.
            if (OnAttackEnter.IsUsed)
            {
                DamageInfo damage = new DamageInfo(enemy, 0, attack);
                if (enemy == null)
                {
                    OnAttackEnter.Trigger(gameObject, new CombatEventArgs(damage, gameObject, location));
                }
                else
                {
                    OnAttackEnter.Trigger(gameObject, new CombatEventArgs(damage, gameObject, enemy));
                }
            }

            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.CharacterAttack(gameObject, attack);
            }
        }

        /// <summary>
        /// Notification to trigger scripts immediately before an attack is resolved
        /// </summary>
        public void TriggerOnHitFrame(GameObject enemy, DamageInfo damage)
        {
            if(OnAttackHitFrame != null)
            {
                OnAttackHitFrame.Trigger(gameObject, new CombatEventArgs(damage, gameObject, enemy));
            }
        }

        /// <summary>
        /// Called when a melee attack has hit, and is roughly similar to an OnTakeDamage event
        /// </summary>
        public void TriggerWhenHits(GameObject enemy, DamageInfo damage)
        {
            OnAttackHits.Trigger(gameObject, new CombatEventArgs(damage, gameObject, enemy));
        }

        /// <summary>
        /// Called when a melee attack has missed, and is roughly similar to a Dodge event
        /// </summary>
        public void TriggerWhenMiss(GameObject enemy, DamageInfo damage)
        {
            OnAttackMiss.Trigger(gameObject, new CombatEventArgs(damage, gameObject, enemy));
        }

        /// <summary>
        /// Called when a beam attack has hit, and is roughly similar to an OnTakeDamage event
        /// </summary>
        public void TriggerWhenBeamHits(GameObject enemy)
        {
            OnBeamHits.Trigger(gameObject, new CombatEventArgs(gameObject, enemy)); ;
        }
        #endregion

        #region Stat Revelation

        public void RevealDefense(DefenseType type)
        {
            // DefenseType.None is ignored; any other type sets the bit indexed by its enum value.
            if (type != DefenseType.None)
            {
                DefensesKnown.Set((int)type, true);
            }
        }

        public void RevealArmorRating(DamageType type)
        {
            // DamageType.All marks every type from Slash up to, but not including, Count. Any
            // other type is marked only if DamageData reports it as a normal damage type.
            switch (type)
            {
                case DamageType.All:
                    {
                        for (DamageType i = DamageType.Slash; i < DamageType.Count; ++i)
                        {
                            ArmorRatingsKnown.Set((int)i, true);
                        }
                    }
                    break;

                default:
                    {
                        if (DamageData.IsNormalDamageType(type))
                        {
                            ArmorRatingsKnown.Set((int)type, true);
                        }
                    }
                    break;
            }
        }

        public int GetPerceivedDefense(DefenseType type, out BestiaryCertainty known)
        {
            // none type has no defense
            if (type == DefenseType.None || GodChallengeGameData.DoObfuscateNumbers)
            {
                known = BestiaryCertainty.Unknown;
                return 0;
            }

            known = BestiaryCertainty.Exact;
            return CalculateDefense(type, GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty, null, false, false, null);
        }

        public float GetPerceivedArmorRating(DamageType type, out BestiaryCertainty known)
        {
            if (GodChallengeGameData.DoObfuscateNumbers)
            {
                known = BestiaryCertainty.Unknown;
                return 0f;
            }

            bool canSeeStats = true;

            if (canSeeStats || IsPartyMember)
            {
                known = BestiaryCertainty.Exact;
                return CalculateArmorRating(type, GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty, null);
            }
            else if (BestiaryManager.Instance.CanSeeStat(CharacterStatsData.BestiaryEntry, IndexableStat.ArmorRating))
            {
                known = BestiaryCertainty.Estimated;
                return CharacterStatsData.BestiaryEntry.CharacterStats.CalculateArmorRating(type, null);
            }
            else
            {
                known = BestiaryCertainty.Unknown;
                return 0f;
            }
        }
        #endregion

        public string GetCharacterStatsDebugOutput()
        {
            // Starts with a line naming the feature and its sections. Each section below is
            // appended only when its flag is set in ActiveDebugFlags, and keywords appear only
            // inside the abilities section.
            string str = "SetCharacterStatsDebugFeature (Properties, Attributes, Skills, Team, Abilities, StatusEffects, Sticky, Resources, Keyword)\n";

            AttackBase attack = (m_aiController != null) ? m_aiController.GetCurrentAttack() : null;

            if ((ActiveDebugFlags & CharacterStats.DebugFlags.Properties) != 0)
            {
                str += string.Format("{0}\n-- Properties --\n", name);
                // Attack speed shows N/A when there is no AI controller or current attack; stride
                // shows 0 without a mover.
                str += "<b>Character Level: </b>" + Level + "\n<b>Health: </b>" + m_health.CurrentHealth + "/" + m_health.MaxHealth + "\n<b>Attack Speed: </b>" + ((attack != null) ? attack.GetAttackSpeedMultiplier().ToString() : "N/A") + "\n<b>Recovery: </b>" + RecoveryTimer.ToString("#0.00") + " / " + TotalRecoveryTime.ToString("#0.00") + "\n<b>Stride: </b>" + (m_mover != null ? m_mover.GetRunSpeed().ToString("#0.00") : "0") + "\n";

                AttackFirearm af = PrimaryAttack as AttackFirearm;

                if (af != null)
                {
                    // Reload lines appear only for firearm attacks, showing remaining time over
                    // full reload time.
                    str += "<b>Primary Reload: </b>" + af.RemainingReloadTime.ToString("#0.00") + " / " + af.GetReloadTime(null).Value.ToString("#0.00") + "\n";
                }

                AttackFirearm secondaryAttack = SecondaryAttack as AttackFirearm;
				
                if (secondaryAttack != null)
                {
                    str += "<b>Secondary Reload: </b>" + secondaryAttack.RemainingReloadTime.ToString("#0.00") + " / " + secondaryAttack.GetReloadTime(null).Value.ToString("#0.00") + "\n";
                }
            }

            if ((ActiveDebugFlags & CharacterStats.DebugFlags.Attributes) != 0)
            {
                str += "\n-- Attributes --\n";

                foreach (AttributeGameData attribute in CustomGameDataLookup.GetAllAttributes())
                {
                    str += attribute.DebugName + ": " + CalculateAttribute(attribute, null) + "\n";
                }
            }

            if ((ActiveDebugFlags & CharacterStats.DebugFlags.Skills) != 0)
            {
                str += "\n-- Skills --\n";

                foreach (SkillGameData skill in CustomGameDataLookup.GetAllSkills())
                {
                    int result = CalculateSkill(skill, null);

                    // Skills that calculate to 0 are left out of the output.
                    if (result != 0)
                    {
                        str += skill.DebugName + ": " + result + "\n";
                    }
                }
            }

            if ((ActiveDebugFlags & CharacterStats.DebugFlags.Resources) != 0)
            {
                str += "\n-- Resources --\n";

                foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> pair in m_allClassLevelData)
                {
                    CharacterClassGameData c = pair.Key;
                    if (!c.IsNullOrEmpty())
                    {
                        if (pair.Value.HasClass())
                        {
                            str += c.GetPowerPoolName() + "(" + c.ToString() + " Pool): " + GetClassPowerPoolPointsAvailable(c) + "\n";
                        }
                    }
                }
            }

            if ((ActiveDebugFlags & CharacterStats.DebugFlags.Team) != 0)
            {
                 str += "\n-- Team --";
                
                 Faction faction = GetComponent<Faction>();
                
                 if (faction)
                 {
                     str += TeamManager.Instance.GetTeamDebugInfo(faction.CurrentTeam) + "\n";
                 }
                 else
                 {
                     str += "[no faction]\n";
                 }
            }

            if ((ActiveDebugFlags & CharacterStats.DebugFlags.Abilities) != 0)
            {
                str += "\n-- Abilities (" + AbilityList.Abilities.Count.ToString() + ") --\n";

                for (int i = 0; i < AbilityList.Abilities.Count; ++i)
                {
                    // Active abilities get a brighter colour tag than inactive ones, and each tag
                    // is closed after its entry.
                    str += "\n" + TextTagging.CreateColorTag(AbilityList.Abilities[i].IsActive ? "00FFFF" : "00AAAA") + AbilityList.Abilities[i].ToString();

                    if ((ActiveDebugFlags & CharacterStats.DebugFlags.Keywords) != 0)
                    {
                        str += AbilityList.Abilities[i].GenericAbilityData.GetKeywordsDebugDisplay();
                    }

                    str += "</color>";
                }
            }

            str += "\n\n";

            if ((ActiveDebugFlags & CharacterStats.DebugFlags.StatusEffects) != 0)
            {
                str += "-- Status Effects (" + StatusEffectManager.StatusEffects.Count.ToString() + ") --";

                str += StatusEffectManager.DebugDisplay();
            }

            return str;
        }

        #region Fatigue

        /// <summary>
        /// Determine how fatigued a character is and how that impacts their performance, from energized to exhausted.
        /// </summary>
        /// <returns>Fatigue level</returns>
        public FatigueLevel GetFatigueLevel()
        {
            FatigueLevel level = FatigueLevel.None;

            return level;
        }

        public void SetFatigueLevel(FatigueLevel level)
        {
        }

        public void IncreaseFatigueLevel()
        {
            SetFatigueLevel(GetFatigueLevel() + 1);
        }
        #endregion

        #region Updates

        

        /// <summary>
        /// When the recovery timer is not paused, the frame time is scaled down while moving, and
        /// further by a ranged stat when the primary attack is ranged. The scaled time counts down
        /// the recovery timer and each modal group cooldown. For example, a 0.1 s frame with a
        /// moving multiplier of 0.5 deducts 0.05 s.
        /// </summary>
        private void UpdateRecovery(float deltaTime)
        {
            if (!GetPauseRecoveryTimer())
            {
                AdjustedValue recoveryDeltaTime = deltaTime;

                // moving adjusts our recovery rate for attached non-pool scripts.
                if (m_mover != null && m_mover.IsMoving)
                {
                    recoveryDeltaTime.Multiply(GlobalGameSettingsGameData.Instance.MovingRecoverySpeedMultiplier);
                    
                    if ((m_equipment != null) && (m_equipment.PrimaryAttack is AttackRanged))
                    {
                        recoveryDeltaTime.Multiply(StatusEffectManager.CalculateValueForStat(StatusEffectType.RangedMovingRecoverySpeedMultiplier, null));
                    }
                }

                // The recovery timer does not count down during tactical combat; when it reaches
                // zero or below, the attack being recovered from is cleared.
                if ((RecoveryTimer > 0) && !TacticalModeManager.IsInTacticalCombat(m_aiController))
                {
                    RecoveryTimer = (float)(RecoveryTimer - recoveryDeltaTime);

                    if (RecoveryTimer <= 0)
                    {
                        m_recoveringFromAttack = null;
                    }
                }

                // Iterating the modal group list rather than ModalCooldownTimers avoids changing
                // the dictionary while enumerating it. Only groups that already have a timer are
                // ticked, and they tick even in tactical combat.
                IList<ModalGroupGameData> modalGroups = CustomGameDataLookup.GetAllModalGroups();
                int numGroups = modalGroups.Count;
                for (int i = 0; i < numGroups; ++i)
                {
                    ModalGroupGameData group = modalGroups[i];
                    float duration;
                    if (ModalCooldownTimers.TryGetValue(group, out duration))
                    {
                        ModalCooldownTimers[group] = GenericAbility.DeductDuration(duration, (float)recoveryDeltaTime);
                    }
                }
            }
        }
        #endregion
    }
}
