/*
 * Routes status effect triggers to handler methods, keyed either by an exact pair of effect type
 * and event type or by effect type alone for effects whose data names the event they react to. The
 * static constructor fills both tables once. FireEvent is the single entry point: it looks up the
 * exact pair first, then the type-only table. Handlers read and change the shared DamageInfo in
 * place, so the damage calculation sees their changes afterwards. Handlers can also add new
 * effects through a StatusEffectManager or start attacks.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.GameData;

namespace Game {
    public static class StatusEffectEvents {
        /// <summary>
        /// Holds fixed handlers, each bound to one effect type and one event type. Dictionary.Add
        /// in Register throws on a duplicate pair, so each pair can have at most one handler.
        /// </summary>
        private static Dictionary<StatusEffectEventKey, StatusEffectEvent> s_events = new Dictionary<StatusEffectEventKey, StatusEffectEvent>();
        /// <summary>
        /// Holds handlers keyed only by effect type. They run for whichever event the effect's own
        /// data names in EventValue. The field initializer runs before the static constructor body,
        /// so both tables exist before registration starts.
        /// </summary>
        private static Dictionary<StatusEffectType, StatusEffectEvent> s_dynamicEvents =
            Onyx.DictionaryHelper.CreateWithEnumKey<StatusEffectType, StatusEffectEvent>();

        /// <summary>
        /// Every handler receives the firing effect and the damage context. Some handlers must cope
        /// with a null DamageInfo.
        /// </summary>
        public delegate void StatusEffectEvent(StatusEffectInstance statusEffect, DamageInfo damageInfo);

        /// <summary>
        /// Composite dictionary key. Equality compares both enum fields, and the hash is computed
        /// once in the constructor.
        /// </summary>
        private struct StatusEffectEventKey : System.IEquatable<StatusEffectEventKey> {
            public readonly StatusEffectType EffectType;
            public readonly StatusEffectEventType EventType;
            /// <summary>
            /// Cached so that GetHashCode does no work on each dictionary lookup. A
            /// default-constructed key leaves it at 0, which still matches the all-zero enum pair
            /// because int.GetHashCode returns the value itself.
            /// </summary>
            private int m_hashCode;

            public StatusEffectEventKey(StatusEffectType effectType, StatusEffectEventType triggerType) {
                EffectType = effectType;
                EventType = triggerType;
                // For example, EffectType 5 and EventType 2 give 5 + 2 * 13 = 31. Different pairs
                // can collide, but Equals still separates them.
                m_hashCode = ((int)EffectType).GetHashCode() + ((int)EventType).GetHashCode() * 13;
            }

            /// <summary>
            /// Boxed comparison path: anything that is not this key type is unequal.
            /// </summary>
            public override bool Equals(object obj) {
                if(obj is StatusEffectEventKey) {
                    StatusEffectEventKey key = (StatusEffectEventKey)obj;
                    return Equals(key);
                }
                return false;
            }

            /// <summary>
            /// This is the typed path that Dictionary uses through IEquatable, which avoids boxing
            /// on lookup.
            /// </summary>
            public bool Equals(StatusEffectEventKey other) {
                return other.EffectType == EffectType && other.EventType == EventType;
            }

            public override int GetHashCode() {
                return m_hashCode;
            }

            public static bool operator ==(StatusEffectEventKey a, StatusEffectEventKey b) {
                return a.Equals(b);
            }

            public static bool operator !=(StatusEffectEventKey a, StatusEffectEventKey b) {
                return !a.Equals(b);
            }
        }
        
        /// <summary>
        /// Runs once before the first use of the class. A type registered twice in the same table
        /// would throw here and make the class unusable.
        /// </summary>
        static StatusEffectEvents() {
            // All four apply variants share one handler, which tells them apart by effect type to
            // choose the chance roll and the recipient.
            RegisterDynamic(StatusEffectType.ApplyStatusEffectOnEvent, OnEventApplyStatusEffects);
            RegisterDynamic(StatusEffectType.ApplyStatusEffectOnEventWithChance, OnEventApplyStatusEffects);
            RegisterDynamic(StatusEffectType.ApplyStatusEffectToEnemyOnEvent, OnEventApplyStatusEffects);
            RegisterDynamic(StatusEffectType.ApplyStatusEffectToEnemyOnEventWithChance, OnEventApplyStatusEffects);

            RegisterDynamic(StatusEffectType.WillApplyStatusEffectWithParentValueOnEvent, OnEventApplyStatusEffectWithParentValue);

            // Both retaliation variants share OnEventRetaliate. Only the WithChance variant rolls.
            RegisterDynamic(StatusEffectType.AttackEnemyOnEvent, OnEventRetaliate);
            RegisterDynamic(StatusEffectType.AttackEnemyOnEventWithChance, OnEventRetaliate);
            RegisterDynamic(StatusEffectType.AttackTargetOnEvent, OnEventAttackTarget);

            // The two damage-recieved types hook different events, OnDamaged and
            // OnPostDamageCalculated. The handler picks Target or Attacker by effect type, not by
            // event.
            Register(StatusEffectType.ApplyStatusEffectToSelfByDamageRecieved, StatusEffectEventType.OnDamaged, OnDamageApplyStatusEffectsByDamage);
            Register(StatusEffectType.ApplyStatusEffectToSelfByDamageDealt, StatusEffectEventType.OnDealsDamage, OnDamageApplyStatusEffectsByDamage);
            Register(StatusEffectType.ApplyStatusEffectToEnemyByDamageDealt, StatusEffectEventType.OnDealsDamage, OnDamageApplyStatusEffectsByDamage);
            Register(StatusEffectType.ApplyStatusEffectToEnemyByDamageRecieved, StatusEffectEventType.OnPostDamageCalculated, OnDamageApplyStatusEffectsByDamage);

            Register(StatusEffectType.ApplyStatusEffectToSelfByDamageTypeReceived, StatusEffectEventType.OnPostDamageCalculated, OnDamageApplyStatusEffectsByDamageType);

            // These three change incoming damage, so they run before the damage calculation
            // finishes.
            Register(StatusEffectType.DamageShield, StatusEffectEventType.OnBeforeDamageCalculation, OnBeforeDamageCalculatedDamageShield);

            Register(StatusEffectType.TransferDamageReceivedToOwner, StatusEffectEventType.OnBeforeDamageCalculation, OnTransferDamageToOwner);
            Register(StatusEffectType.ConvertDamageToHealing, StatusEffectEventType.OnBeforeDamageCalculation, OnConvertDamageToHealing);

            // Reflection is decided after the incoming attack roll, so it can turn the hit into a
            // miss.
            Register(StatusEffectType.AttackReflectChance, StatusEffectEventType.OnPostIncomingAttackRoll, OnAttackReflect);
        }
        
        /// <summary>
        /// Adds a type-only entry. Add throws if the type is already present.
        /// </summary>
        static void RegisterDynamic(StatusEffectType effectType, StatusEffectEvent eventCode) {
            s_dynamicEvents.Add(effectType, eventCode);
        }

        static void Register(StatusEffectType effectType, StatusEffectEventType eventType, StatusEffectEvent eventCode) {
            s_events.Add(new StatusEffectEventKey(effectType, eventType), eventCode);
        }

        /// <summary>
        /// Both lookups can succeed for one effect. The pair handler then runs first and the type
        /// handler second. Neither returns a value, and nothing happens when no entry matches.
        /// </summary>
        public static void FireEvent(StatusEffectInstance statusEffect, StatusEffectEventType triggerEvent, DamageInfo damageInfo) {
            StatusEffectEvent eventFunction;
            if(s_events.TryGetValue(new StatusEffectEventKey(statusEffect.GameData.StatusEffectType, triggerEvent), out eventFunction)) {
                eventFunction.Invoke(statusEffect, damageInfo);
            }

            // Type-only handlers fire only when the triggering event equals the event configured
            // in the effect's data, so one handler serves effects set to different events.
            if(statusEffect.GameData.EventValue == triggerEvent && s_dynamicEvents.TryGetValue(statusEffect.GameData.StatusEffectType, out eventFunction)) {
                eventFunction.Invoke(statusEffect, damageInfo);
            }
        }
        
        /// <summary>
        /// Decides which side counts as self and which as enemy for the effect. With a damage
        /// context, events marked as enemy-targeting make the attacker self and the target enemy.
        /// Other events reverse this. Without a context, enemy is null and self is the object the
        /// effect sits on.
        /// </summary>
        private static void GetTargetsForEvent(DamageInfo damageInfo, StatusEffectInstance statusEffect, out GameObject self, out GameObject enemy) {
            if(statusEffect.GameData.EventValue.IsEventEnemyTarget()) {
                enemy = damageInfo == null ? null : damageInfo.Target;
                self = damageInfo == null ? statusEffect.Target.GetStatusEffectTargetGameObject() : damageInfo.Attacker;
            } else {
                enemy = damageInfo == null ? null : damageInfo.Attacker;
                self = damageInfo == null ? statusEffect.Target.GetStatusEffectTargetGameObject() : damageInfo.Target;
            }
        }
        
        #region Damage Events

        /// <summary>
        /// Shared by the four apply-on-event types. The gates run in order: stacking, then filter,
        /// then optional chance, then recipient lookup.
        /// </summary>
        private static void OnEventApplyStatusEffects(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            // Stacked child instances stay silent unless the data allows them to apply effects, so
            // a stack applies the effects once rather than once per child.
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(!MatchesFilter(statusEffect, damageInfo)) {
                return;
            }
            // With a chance of 0.3, a roll of 0.45 does nothing and a roll of 0.2 applies the
            // effects. A roll equal to the chance also fails.
            if(statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectOnEventWithChance ||
                statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectToEnemyOnEventWithChance) {
                float rand = OEIRandom.FloatValue();
                float chance = (float)statusEffect.CalculateValue();
                if(rand >= chance) {
                    return;
                }
            }

            GameObject self;
            GameObject enemy;
            GetTargetsForEvent(damageInfo, statusEffect, out self, out enemy);

            StatusEffectManager statusEffectManager;
            // Enemy variants give the effects to the enemy side, and the others to self. With no
            // damage context the enemy is null.
            if(statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectToEnemyOnEvent ||
                statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectToEnemyOnEventWithChance) {
                statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(enemy);
            } else {
                statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(self);
            }
            // A missing manager means the effects are silently not applied.
            if(statusEffectManager != null) {
                // Adds every listed effect in order, passing this instance as the source along
                // with its empowerment and shape adjustment.
                for(int i = 0; i < statusEffect.GameData.StatusEffectsValue.Count; i++) {
                    statusEffectManager.AddNewEffect(statusEffect.GameData.StatusEffectsValue[i], statusEffect, statusEffect.Empowered, statusEffect.ShapeAdjust);
                }
            }
        }

        /// <summary>
        /// Counter-attacks the enemy side of the event.
        /// </summary>
        private static void OnEventRetaliate(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(!MatchesFilter(statusEffect, damageInfo)) {
                return;
            }
            if(damageInfo == null || damageInfo.Attacker == null || !damageInfo.AttackIsHostile) { //No Friendly Fire on Retaliates
                return;
            }
            // Same rule as the apply handler: the roll must fall strictly below the computed
            // value.
            if(statusEffect.GameData.StatusEffectType == StatusEffectType.AttackEnemyOnEventWithChance) {
                float rand = OEIRandom.FloatValue();
                float chance = (float)statusEffect.CalculateValue();
                if(rand >= chance) {
                    return;
                }
            }

            GameObject self;
            GameObject enemy;
            GetTargetsForEvent(damageInfo, statusEffect, out self, out enemy);

            // In this handler the damage context is never null here, so the target is whichever of
            // attacker or target GetTargetsForEvent chose as enemy.
            statusEffect.PerformAttack(enemy);
        }

        /// <summary>
        /// Attacks the effect's own host rather than either side of the damage. There is no chance
        /// roll or hostility check, and a null context passes the filter.
        /// </summary>
        private static void OnEventAttackTarget(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(!MatchesFilter(statusEffect, damageInfo)) {
                return;
            }
            // The attack is aimed at the object the effect is attached to.
            statusEffect.PerformAttack(statusEffect.Target.GetStatusEffectTargetGameObject());
        }

        /// <summary>
        /// Applies effects whose value scales with the damage involved. Misses, null contexts and
        /// hits with zero final damage are ignored.
        /// </summary>
        private static void OnDamageApplyStatusEffectsByDamage(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(damageInfo == null || damageInfo.HitType == HitType.Miss || damageInfo.FinalAdjustedDamage == 0.0f) {
                return;
            }
            if(StatusEffectUtility.DoesStatusEffectAttackFilterMatch(statusEffect, damageInfo.AttackOrData)) {
                // Only damage of types the effect accepts counts toward the scaling value.
                float damageValue = 0.0f;

                if(StatusEffectUtility.IsStatusEffectDamageType(statusEffect, damageInfo.DamageType)) {
                    damageValue = damageInfo.ArmorAdjustedDamage;
                }
                // The ProcDamage index is read as a DamageType. For example, 8 matching
                // armor-adjusted damage plus a matching proc entry of 3 gives 11. With a computed
                // value of 0.5, each listed effect then gets a value override of 5.5.
                for(int procIndex = 0; procIndex < damageInfo.ProcDamage.Length; procIndex++) {
                    if(damageInfo.ProcDamage[procIndex] != 0.0f && StatusEffectUtility.IsStatusEffectDamageType(statusEffect, (DamageType)procIndex)) {
                        damageValue += damageInfo.ProcDamage[procIndex];
                    }
                }

                // If nothing of a matching type was dealt, no effect is added.
                if(damageValue == 0.0f) {
                    return;
                }
                StatusEffectManager effectManager = null;
                // Target receives effects for enemy-by-dealt and self-by-recieved. Attacker
                // receives them for self-by-dealt and enemy-by-recieved. Any other type leaves the
                // manager null.
                if(statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectToEnemyByDamageDealt || statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectToSelfByDamageRecieved) {
                    effectManager = ComponentUtils.GetComponent<StatusEffectManager>(damageInfo.Target);
                } else if(statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectToSelfByDamageDealt || statusEffect.GameData.StatusEffectType == StatusEffectType.ApplyStatusEffectToEnemyByDamageRecieved) {
                    effectManager = ComponentUtils.GetComponent<StatusEffectManager>(damageInfo.Attacker);
                }

                if(effectManager != null) {
                    for(int effectIndex = 0; effectIndex < statusEffect.GameData.StatusEffectsValue.Count; effectIndex++) {
                        effectManager.AddNewEffectWithValueOverride(statusEffect.GameData.StatusEffectsValue[effectIndex], statusEffect, damageValue * (float)statusEffect.CalculateValue(), statusEffect.Empowered, statusEffect.ShapeAdjust);
                    }
                }
            }
        }

        /// <summary>
        /// Applies each listed effect to the host, overriding its value with this effect's computed
        /// value rather than any damage amount.
        /// </summary>
        private static void OnEventApplyStatusEffectWithParentValue(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(!MatchesFilter(statusEffect, damageInfo)) {
                return;
            }
            // The manager is looked up on the host object and used directly, with no null check.
            StatusEffectManager statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(statusEffect.Target.GetStatusEffectTargetGameObject());
                
            for(int effectIndex = 0; effectIndex < statusEffect.GameData.StatusEffectsValue.Count; effectIndex++) {
                statusEffectManager.AddNewEffectWithValueOverride(statusEffect.GameData.StatusEffectsValue[effectIndex], statusEffect, (float)statusEffect.CalculateValue(), statusEffect.Empowered, statusEffect.ShapeAdjust);
            }
        }

        /// <summary>
        /// Passes the incoming hit's damage type on to the new effects, so they take on the type of
        /// the damage received.
        /// </summary>
        private static void OnDamageApplyStatusEffectsByDamageType(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(damageInfo == null || damageInfo.HitType == HitType.Miss || damageInfo.FinalAdjustedDamage == 0.0f) {
                return;
            }
            if(StatusEffectUtility.DoesStatusEffectAttackFilterMatch(statusEffect, damageInfo.AttackOrData)) {
                // Effects always go to the damaged target, regardless of the event's sides.
                StatusEffectManager effectManager = ComponentUtils.GetComponent<StatusEffectManager>(damageInfo.Target);
                if(effectManager != null) {
                    for(int effectIndex = 0; effectIndex < statusEffect.GameData.StatusEffectsValue.Count; effectIndex++) {
                        effectManager.AddNewEffectWithDamageTypeOverride(statusEffect.GameData.StatusEffectsValue[effectIndex], statusEffect, damageInfo.DamageType, statusEffect.Empowered, statusEffect.ShapeAdjust);
                    }
                }
            }
        }
        #endregion

        //Absorbs all incoming damage (up to the chosen value once -> cleansed)
        private static void OnBeforeDamageCalculatedDamageShield(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            // Stacking gate first. Then misses and non-positive raw damage are skipped before any
            // absorption.
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(damageInfo == null || damageInfo.HitType == HitType.Miss || damageInfo.DamageAmount <= 0.0f) {
                return;
            }
            // Both the damage type and the attack filter must match, or the shield ignores the
            // hit.
            if(StatusEffectUtility.IsStatusEffectDamageType(statusEffect, damageInfo.DamageType)
               && StatusEffectUtility.DoesStatusEffectAttackFilterMatch(statusEffect, damageInfo.AttackOrData)) {
                // The absorb capacity is read from CalculateValue on every hit. For example, with
                // a capacity of 10, a hit of 6 takes the first branch.
                float damageToAbsorb = (float)statusEffect.CalculateValue();
                float damageToReceive = damageInfo.FinalAdjustedDamage;
                // Strictly less keeps the shield active. A hit equal to the capacity, such as 10
                // against 10, takes the else branch: the damage drops to 0 and the shield is
                // removed.
                if(damageToReceive < damageToAbsorb) {
                    Console.AddBatchedMessage(
                        Console.Format(GuiStringTable.GetTextWithLinks(1330, Gender.Neuter),
                            IDisplayNameUtilities.GetName(statusEffect), FloatUtils.ToStringObfuscate(damageToReceive)
                        ),
                        statusEffect.Target.GetStatusEffectTargetGameObject(), Color.white, new Console.BatchedAttackData(damageInfo)
                    );
                    
                    //Absorbed all incoming damage, set damage to 0
                    damageInfo.FinalAdjustedDamage = 0.0f;
                    // Flags the hit as fully absorbed for later damage handling.
                    damageInfo.AttackAbsorbed = true;
                } else {
                    Console.AddBatchedMessage(
                        Console.Format(GuiStringTable.GetTextWithLinks(1331, Gender.Neuter),
                            IDisplayNameUtilities.GetName(statusEffect), FloatUtils.ToStringObfuscate(damageToAbsorb)
                        ),
                        statusEffect.Target.GetStatusEffectTargetGameObject(), Color.white, new Console.BatchedAttackData(damageInfo));
                    //Only absorbed part of the damage, subtract from current and cleanse
                    damageInfo.FinalAdjustedDamage -= damageToAbsorb;
                    // With a capacity of 10, a 15 damage hit leaves 5 damage and removes the
                    // shield.
                    statusEffect.Remove();
                }
                // Adds the pre-absorption damage in both branches, so the tracker counts all
                // damage the shield met.
                statusEffect.GeneralTracker += damageToReceive;
            }
        }

        //Transfers the percentage of damage dealt to statusEffect host
        private static void OnTransferDamageToOwner(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            // Splits damage between the host and the effect's origin owner.
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(damageInfo == null || damageInfo.HitType == HitType.Miss || damageInfo.FinalAdjustedDamage <= 0.0f) {
                return;
            }
            // Nothing is transferred unless an owner exists and is conscious and alive.
            GameObject statusEffectOwner = statusEffect.GetStatusEffectOriginGameObjectOwner();
            if(statusEffectOwner != null) {
                Health statusHealth = statusEffectOwner.GetComponent<Health>();
                if(statusHealth != null && !statusHealth.IsUnconscious && !statusHealth.IsDead) {
                    // The computed value is the fraction the damaged target keeps, and the owner
                    // takes the rest.
                    float damagePercentage = (float)statusEffect.CalculateValue();
                    // For example, 20 damage with a value of 0.25 sends 15 to the owner and leaves
                    // 5 on the target.
                    float damageToTransfer = damageInfo.FinalAdjustedDamage * (1.0f - damagePercentage);

                    // Armor-adjusted damage is scaled by the same fraction so that both damage
                    // figures stay consistent.
                    damageInfo.FinalAdjustedDamage *= damagePercentage;
                    damageInfo.ArmorAdjustedDamage *= damagePercentage;
                    // The owner's damage uses the effect's own configured damage type and names
                    // this effect as the source.
                    statusHealth.DoDamage(damageToTransfer, statusEffect.GameData.DamageTypeValue, statusEffect);
                }
            }
        }

        //Converts the percentage of damage dealt into healing, and negates the damage
        private static void OnConvertDamageToHealing(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            // Only hits of a matching damage type and attack that still carry positive final
            // damage are converted.
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            if(damageInfo == null || damageInfo.HitType == HitType.Miss || damageInfo.FinalAdjustedDamage <= 0.0f) {
                return;
            }
            if(StatusEffectUtility.IsStatusEffectDamageType(statusEffect, damageInfo.DamageType) && StatusEffectUtility.DoesStatusEffectAttackFilterMatch(statusEffect, damageInfo.AttackOrData)) {
                float adjustValue = (float)statusEffect.CalculateValue();
                // For example, 20 damage and a value of 0.5 give -10. A negative final damage
                // stands for the converted amount.
                float adjustedHealing = -damageInfo.FinalAdjustedDamage * adjustValue;
                // Replaces the damage outright rather than subtracting from it.
                damageInfo.FinalAdjustedDamage = adjustedHealing;
                // The log shows the amount as a positive number.
                Console.AddBatchedMessage(
                    Console.Format(GuiStringTable.GetTextWithLinks(3362, Gender.Neuter),
                        IDisplayNameUtilities.GetName(statusEffect), FloatUtils.ToStringObfuscate(-adjustedHealing)
                    ),
                    statusEffect.Target.GetStatusEffectTargetGameObject(), Color.white, new Console.BatchedAttackData(damageInfo));
            }
        }

        //Attempts to Reflect the Attack onto the Attacker
        private static void OnAttackReflect(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            // Turns a qualifying incoming attack into a miss and resolves a cloned copy against
            // the attacker.
            if(statusEffect.StackedParent != null && !statusEffect.GameData.StackedChildrenApplyEffects) {
                return;
            }
            // Only attacks that need a hit object can be reflected. Contexts without an attack are
            // skipped.
            if(damageInfo == null || damageInfo.Attack == null || !damageInfo.Attack.AttackData.RequiresHitObject) {
                return;
            }
            if(damageInfo.Attack.ReflectedAttack || damageInfo.Attacker == damageInfo.Target) {
                //Don't cause infinite loop by checking if reflection chance applies to reflected attacks
                //Otherwise, doing OnCompleteAttack() with a reflected attack could get the other person to reflect -> ...into infinity!
                //We also don't want to reflect effects back onto ourselves...ever.  It causes problems
                return;
            }
            // The filter runs after the loop guards, so reflected attacks never reach the filter
            // or the chance roll.
            if(!MatchesFilter(statusEffect, damageInfo)) {
                return;
            }
            // Reflection happens only when the roll is strictly below the computed chance.
            float rand = OEIRandom.FloatValue();
            float chance = (float)statusEffect.CalculateValue();
            if(rand >= chance) {
                return;
            }
            // The extra value caps reflection in total. A cap of 0 means no cap.
            float maxReflected = statusEffect.CalculateExtraValue();
            // Checks the cap before reflecting, so an effect at its cap never reflects another
            // attack.
            if(maxReflected != 0.0f && statusEffect.GeneralTracker >= maxReflected) {
                return;
            }
            
            //Reflected attacks always miss
            damageInfo.IsMiss = true;
            
            //No further Effect Events on this attack
            damageInfo.NegateEffects = true;
            // Marks the original hit as reflected. The multiplier is then applied again with the
            // hit now counted as a miss.
            damageInfo.IsReflected = true;
            damageInfo.ApplyHitTypeDamageMultiplier();

            //No Further Effect Interactions
            AttackBase reflectedAttack = damageInfo.Attack.Clone();
            // Marking the clone as reflected makes the guard at the top reject it if the attacker
            // also has a reflect effect.
            reflectedAttack.ReflectedAttack = true;
            // The reflecting unit is recorded as the clone's owner, and the clone resolves at once
            // against the original attacker.
            reflectedAttack.ReflectedOwner = statusEffect.Target.GetStatusEffectTargetGameObject();
            reflectedAttack.ResolveImmediately(damageInfo.Attacker);

            //Update Power Level for Primary Attack, NOT reflecting unit
            //Power Level represents their attacks
            int powerLevel = damageInfo.Attack.GetOwnerRelatedPowerLevel();
            // Uses the incoming attack's power level. For example, with a cap of 6 and attacks of
            // power level 3, the second reflection brings the tracker to 6 and removes the effect.
            statusEffect.GeneralTracker += powerLevel;
            if(maxReflected != 0.0f && statusEffect.GeneralTracker >= maxReflected) {
                statusEffect.Remove();
            }
        }

        /// <summary>
        /// Shared gate used by most handlers. A null damage context always matches, so events
        /// without damage still fire.
        /// </summary>
        public static bool MatchesFilter(StatusEffectInstance statusEffect, DamageInfo damageInfo) {
            if(damageInfo == null) {
                return true;
            }
            // Without an attack there is nothing to compare an attack filter with. If the effect
            // type uses such a filter and the filter is not empty, the event does not match.
            if(damageInfo.Attack == null) {
                StatusEffectDataType usesFilterFlags = StatusEffectManager.GetStatusEffectTypeParameterFlags(statusEffect.StatusEffectType);
                if((usesFilterFlags & StatusEffectDataType.UsesAttackFilter) != 0 && !statusEffect.GameData.AttackFilter.IsEmpty) {
                    return false;
                }
                // If the attack filter is not in play, only the target filter on the attacker and
                // target decides.
                return StatusEffectUtility.DoesStatusEffectTargetFilterMatch(statusEffect.GameData, damageInfo.Attacker, damageInfo.Target);
            }
            // Filter on attack & hit type.
            StatusEffectQueryParams queryParams = new StatusEffectQueryParams() {
                FilterAttack = damageInfo.AttackOrData,
                HitType = damageInfo.HitType
            };

            // Attack and hit type go through the query parameters, and a result of 0 counts as a
            // match here.
            return queryParams.Match(statusEffect) == 0;
        }
    }
}
