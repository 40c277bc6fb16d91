/*
 * Creates gameplay ability objects from their game data and keeps a static list of weak references
 * to the registered ones, which it drives each frame. AllocateAbility picks the concrete class
 * through InstantiateAbility, sets the owner, initializes the ability and registers it, and
 * DeallocateAbility drops it again. The list holds only weak references, so it never keeps an
 * ability alive. Entries whose target was collected are skipped by the rest and encounter resets
 * and are pruned in OnyxUpdate or DeallocateAbility. While a manager component exists, it forwards
 * the game state's resting event to every live registered ability.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;
using System;

namespace Game 
{
    public class AbilityManager : OnyxBehavior
    {

        /// <summary>
        /// Shortcut to the shared ability settings instance; GetNotReadyData reads its NotReadyData
        /// table through this on every call.
        /// </summary>
        public static GameData.AbilitySettingsGameData GlobalSettings
        {
            get
            {
                return GameData.AbilitySettingsGameData.Instance;
            }
        }


        /// <summary>
        /// Subscribes to resting on awake; OnyxDestroy removes the same handler so a destroyed
        /// manager receives no further rest events.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            GameState.OnResting.Subscribe(OnGameStateRest);
        }


        /// <summary>
        /// Undoes OnyxAwake in reverse order: the handler is removed before the base teardown runs.
        /// </summary>
        protected override void OnyxDestroy()
        {
            OnyxEventUtility.UnsubscribeSafe(GameState.OnResting, OnGameStateRest);
            base.OnyxDestroy();
        }


        /// <summary>
        /// Forwards a rest to each live registered ability. The loop starts from the count taken at
        /// entry and runs backwards, so an ability registered during a HandleGameOnResting call is
        /// appended beyond the start index and is not visited in this pass. Collected entries are
        /// skipped here, not removed.
        /// </summary>
        public void OnGameStateRest()
        {
            for (int iObject = m_abilities.Count - 1; iObject >= 0; --iObject)
            {
                GenericAbility ability = m_abilities[iObject].Target as GenericAbility;
                if (ability != null)
                {
                    ability.HandleGameOnResting();
                }
            }
        }

        /// <summary>
        /// Same walk as OnGameStateRest but static, so callers can reset per-encounter state
        /// without a manager instance; abilities allocated with registerWithAbilityManager false
        /// are never reached.
        /// </summary>
        public static void ResetPerEncounter()
        {
            for (int iObject = m_abilities.Count - 1; iObject >= 0; --iObject)
            {
                GenericAbility ability = m_abilities[iObject].Target as GenericAbility;
                if (ability != null)
                {
                    ability.ResetPerEncounter();
                }
            }
        }

        /// <summary>
        /// Advances and updates every registered ability once per frame, and skips the whole pass
        /// while the game is loading. Walking backwards lets RemoveAt drop a collected entry
        /// without shifting the entries still to be visited.
        /// </summary>
        protected override void OnyxUpdate()
        {
            if (GameState.IsLoading)
            {
                return;
            }

            for (int i = m_abilities.Count - 1; i >= 0; --i)
            {
                GenericAbility ability = m_abilities[i].Target as GenericAbility;
                if (ability != null)
                {
                    // An ability with no owner always ticks. One whose owner is inactive in the
                    // hierarchy is neither aged nor updated but stays in the list, and resumes
                    // once the owner is active again.
                    if (ability.Owner == null || ability.Owner.activeInHierarchy)
                    {
                        // Effect time stops while the owner's AI is in tactical combat, but game
                        // time below advances regardless, so effect durations and game-time timers
                        // can diverge during such combat. Both receive the same Time.deltaTime,
                        // e.g. about 0.016 for a 60 fps frame.
                        if (!TacticalModeManager.IsInTacticalCombat(ability.OwnerAI))
                        {
                            ability.OnTimeElapsed(TimeType.EffectTime, Time.deltaTime);
                        }

                        ability.OnTimeElapsed(TimeType.GameTime, Time.deltaTime);


                        
                        // Update runs after both time advances, so it sees this frame's elapsed
                        // time already applied.
                        ability.Update();
                    }
                }
                else
                {
                    // The weak reference's target was collected or is not a GenericAbility, so the
                    // entry is dropped.
                    m_abilities.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first NotReadyData entry whose Value equals val, or null
        /// when none matches, so callers must handle null.
        /// </summary>
        public static WhyNotReadyData GetNotReadyData(NotReadyValue val)
        {
            for (int i = 0; i < GlobalSettings.NotReadyData.Length; i++)
            {
                if (GlobalSettings.NotReadyData[i].Value == val)
                {
                    return GlobalSettings.NotReadyData[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Logs and returns null when the data is null or empty. Owner is set before
        /// InitializeDefaultValues and then Initialize run, so both see it. With
        /// registerWithAbilityManager false, the ability is not ticked or reset by this manager
        /// until it is passed to AddAbility. The manager only keeps a weak reference, so the caller
        /// must hold the returned ability for it to stay alive.
        /// </summary>
        public static GenericAbility AllocateAbility(GenericAbilityGameData abilityData, GameObject owner, bool registerWithAbilityManager = true)
        {
            if (DataObject.IsNullOrEmpty(abilityData))
            {
                Debug.LogError("Attempting to allocate an ability with null or empty GameData.");
                return null;
            }

            GenericAbility ability = InstantiateAbility(abilityData);
            // InstantiateAbility can return null for an unsupported special type; then nothing is
            // initialized or registered and null is returned.
            if (ability != null)
            {
                ability.Owner = owner;
                ability.InitializeDefaultValues();
                ability.Initialize();

                if (registerWithAbilityManager)
                {
                    m_abilities.Add(new System.WeakReference(ability));
                }
            }

            return ability;
        }


        /// <summary>
        /// Registers an existing ability without initializing it. There is no duplicate check:
        /// adding the same ability twice creates two entries, so OnyxUpdate ticks it twice per
        /// frame until DeallocateAbility removes both.
        /// </summary>
        public static void AddAbility(GenericAbility ability)
        {
            m_abilities.Add(new System.WeakReference(ability));
        }


        /// <summary>
        /// Removes every entry that points at the ability, so duplicates from AddAbility all go,
        /// and prunes collected entries in the same pass. An ability that was never registered is
        /// simply not found.
        /// </summary>
        public static void DeallocateAbility(GenericAbility ability)
        {
            if (ability == null)
            {
                Debug.LogError("Attempting to deallocate a null ability.");
                return;
            }

            for (int i = m_abilities.Count - 1; i >= 0; --i)
            {
                if (m_abilities[i].IsAlive)
                {
                    if (m_abilities[i].Target == ability)
                    {
                        m_abilities.RemoveAt(i);
                    }
                }
                else
                {
                    m_abilities.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Maps the data object's runtime type to a new concrete ability. The checks run in order,
        /// and an is-test also matches derived data types, so the first listed type the data
        /// inherits from wins; a new data subclass must go above any listed base it derives from.
        /// Data of no listed type falls back to a plain GenericAbility. Unlike AllocateAbility,
        /// this throws on null or empty data.
        /// </summary>
        private static GenericAbility InstantiateAbility(GenericAbilityGameData abilityData)
        {
            if (DataObject.IsNullOrEmpty(abilityData))
            {
                throw new Onyx.ArgumentNullOrEmptyException("abilityData");
            }

            GenericAbility ability = null;

            if (abilityData is Game.GameData.FinishingBlowAbilityGameData)
            {
                ability = new FinishingBlow();
            }
            else if (abilityData is Game.GameData.VengefulDefeatAbilityGameData)
            {
                ability = new VengefulDefeat();
            }
            else if (abilityData is Game.GameData.AuraAbilityGameData)
            {
                ability = new AuraAbility();
            }
            else if (abilityData is Game.GameData.WeaponAttackAbilityGameData)
            {
                ability = new WeaponAttackAbility();
            }
            else if (abilityData is Game.GameData.WeaponFocusAbilityGameData)
            {
                ability = new WeaponFocus();
            }
            else if (abilityData is Game.GameData.WeaponSpecializationGameData)
            {
                ability = new WeaponSpecialization();
            }
            else if (abilityData is Game.GameData.WeaponTypeSpecializationGameData)
            {
                ability = new WeaponTypeSpecialization();
            }
            else if (abilityData is Game.GameData.MinorBlightsAbilityGameData)
            {
                ability = new MinorBlights();
            }
            else if (abilityData is Game.GameData.SafeguardAbilityGameData)
            {
                ability = new Safeguard();
            }
            else if (abilityData is Game.GameData.GenericAbilityWithExtraAttackOnMissAndEndGameData)
            {
                ability = new GenericAbilityWithExtraAttackOnMissAndEnd();
            }
            else if (abilityData is Game.GameData.DrainingTouchAbilityGameData)
            {
                ability = new DrainingTouch();
            }
            else if (abilityData is Game.GameData.RiposteAbilityGameData)
            {
                ability = new Riposte();
            }
            else if (abilityData is Game.GameData.FlankingAbilityGameData)
            {
                ability = new FlankingAbility();
            }
            else if (abilityData is Game.GameData.DeathblowsGameData)
            {
                ability = new Deathblows();
            }
            else if (abilityData is Game.GameData.BackStabAbilityGameData)
            {
                ability = new BackStabAbility();
            }
            else if (abilityData is Game.GameData.CoordinatedPositioningAbilityGameData)
            {
                ability = new CoordinatedPositioning();
            }
            else if (abilityData is Game.GameData.PowderBurnsAbilityGameData)
            {
                ability = new PowderBurns();
            }
            else if (abilityData is Game.GameData.RighteousSoulAbilityGameData)
            {
                ability = new RighteousSoul();
            }
            else if (abilityData is Game.GameData.WoundsTraitAbilityGameData)
            {
                ability = new WoundsTrait();
            }
            else if (abilityData is Game.GameData.EnervatingBlowsAbilityGameData)
            {
                ability = new EnervatingBlows();
            }
            else if (abilityData is Game.GameData.MirrorAbilityGameData)
            {
                ability = new MirrorAbility();
            }
            else if (abilityData is Game.GameData.GenericAbilityWithPrimaryAttackOverridesGameData)
            {
                ability = new GenericAbilityWithPrimaryAttackOverrides();
            }
            else if (abilityData is Game.GameData.TriggeredImmunityAbilityGameData)
            {
                ability = new TriggeredImmunity();
            }
            else if (abilityData is Game.GameData.ChantGameData)
            {
                ability = new Chant();
            }
            else if (abilityData is Game.GameData.OneStandsAloneAbilityGameData)
            {
                ability = new OneStandsAlone();
            }
            else if (abilityData is Game.GameData.HeartOfFuryAbilityGameData)
            {
                ability = new HeartOfFury();
            }
            else if (abilityData is Game.GameData.ApplyOnDamageThresholdAbilityGameData)
            {
                ability = new ApplyOnDamageThreshold();
            }
            else if (abilityData is Game.GameData.BloodlustAbilityGameData)
            {
                ability = new Bloodlust();
            }
            else if (abilityData is AttackLowestDefenseAbilityGameData)
            {
                ability = new AttackLowestDefenseAbility();
            }
            else if (abilityData is FocusTraitGameData)
            {
                ability = new FocusTrait();
            }
            else if (abilityData is LinkedEffectAbilityGameData)
            {
                ability = new LinkedEffectAbility();
            }
            else if (abilityData is SharedTargetAbilityGameData)
            {
                ability = new SharedTargetAbility();
            }
            else if (abilityData is SpecialGenericAbilityGameData)
            {
                // This data type selects its class through an enum value rather than a data
                // subclass; a value not handled below is logged and leaves ability null.
                SpecialGenericAbilityType specialAbilityType = (abilityData as SpecialGenericAbilityGameData).SpecialGenericAbilityType;
                switch (specialAbilityType)
                {
                    case SpecialGenericAbilityType.BorrowedInstinct:
                        ability = new BorrowedInstinct();
                        break;
                    case SpecialGenericAbilityType.ChanterTrait:
                        ability = new ChanterTrait();
                        break;
                    case SpecialGenericAbilityType.CripplingGuard:
                        ability = new CripplingGuard();
                        break;
                    case SpecialGenericAbilityType.CrucibleOfSuffering:
                        ability = new CrucibleOfSuffering();
                        break;
                    case SpecialGenericAbilityType.DeepWounds:
                        ability = new DeepWounds();
                        break;
                    case SpecialGenericAbilityType.Frenzy:
                        ability = new Frenzy();
                        break;
                    case SpecialGenericAbilityType.GenericAbilityWithPositionSwap:
                        ability = new GenericAbilityWithPositionSwap();
                        break;
                    case SpecialGenericAbilityType.GrimoireSlam:
                        ability = new GrimoireSlam();
                        break;
                    case SpecialGenericAbilityType.PsychicBacklashTrait:
                        ability = new PsychicBacklashTrait();
                        break;
                    case SpecialGenericAbilityType.RootingPain:
                        ability = new RootingPain();
                        break;
                    case SpecialGenericAbilityType.SoulMirror:
                        ability = new SoulMirror();
                        break;
                    case SpecialGenericAbilityType.StunningShots:
                        ability = new StunningShots();
                        break;
                    case SpecialGenericAbilityType.TacticalMeld:
                        ability = new TacticalMeld();
                        break;
                    case SpecialGenericAbilityType.TriggeredOnDeathAbility:
                        ability = new TriggeredOnDeathAbility();
                        break;
                    case SpecialGenericAbilityType.Wildstrike:
                        ability = new Wildstrike();
                        break;
                    case SpecialGenericAbilityType.Blast:
                        ability = new Blast();
                        break;
                    case SpecialGenericAbilityType.SwornEnemy:
                        ability = new SwornEnemyTrait();
                        break;
                    case SpecialGenericAbilityType.Opportunist:
                        ability = new Opportunist();
                        break;
                    case SpecialGenericAbilityType.ImmediateReloadAbility:
                        ability = new ImmediateReloadAbility();
                        break;
                    case SpecialGenericAbilityType.TriggeredOnKillAbility:
                        ability = new TriggeredOnKillAbility();
                        break;
                    case SpecialGenericAbilityType.PartyAbility:
                        ability = new PartyAuraAbility();
                        break;
                    case SpecialGenericAbilityType.FleeAbility:
                        ability = new FleeAbility();
                        break;
                    default:
                        Debug.LogError("AbilityManager does not support SpecialGenericAbilityType '" + specialAbilityType + "'.");
                        break;
                }
            }
            else if (abilityData != null)
            {
                ability = new GenericAbility();
            }

            // Only a created ability receives its data; the null case is logged using the data's
            // DebugName.
            if (ability != null)
            {
                ability.GenericAbilityData = abilityData;
            }
            else
            {
                Debug.LogError("Attempting to allocate an ability with an unsupported type: " + abilityData.DebugName + ".");
            }


            // Runs even when no ability was created. GetEffectsPrefab is called for each listed
            // visual effect with the data as second argument, and its result is discarded here.
            if (abilityData.VisualEffects != null)
            {
                for (int ifx = 0; ifx < abilityData.VisualEffects.Length; ++ifx)
                {
                    ResourceManager.GetEffectsPrefab(abilityData.VisualEffects[ifx].VisualEffect, abilityData);
                }
            }


            return ability;
        }

        /// <summary>
        /// Shared by all AbilityManager instances. Weak references let abilities be collected when
        /// nothing else holds them, so any code reading Target must expect null.
        /// </summary>
        private static List<System.WeakReference> m_abilities = new List<System.WeakReference>();
    }
}
