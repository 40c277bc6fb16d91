/*
 * Creates attacks from their game data, tracks them and resolves attacks after a delay.
 * AllocateAttack picks the attack class that matches the data type, sets its data and owner, and
 * initializes it. It also starts a coroutine that loads the projectile and effect prefabs, one per
 * frame. The manager keeps only a weak reference to each attack, so the list never keeps an attack
 * alive. Each update resolves delayed attacks whose timers have run out, updates listed attacks
 * between MovingToPosition and WaitingForApproval, and drops references that have been collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class AttackManager : SingletonBehavior<AttackManager>
    {
        /// <summary>
        /// Pending delayed attacks. Each is removed once OnyxUpdate finds its timer expired.
        /// </summary>
        private List<DelayedAttack> m_attacksToResolveDelayed = new List<DelayedAttack>();

        #region Helper Class(es)

        /// <summary>
        /// Wraps an attack with a delay timer that is driven by its owner's time-elapsed events
        /// through TacticalModeManager.
        /// </summary>
        private class DelayedAttack
        {
            public AttackBase Attack;
            public Onyx.TimerValue DelayTimer;

            /// <summary>
            /// Guards against a second resolution, because both the time callback and OnyxUpdate
            /// can resolve the same entry.
            /// </summary>
            private bool m_attackWasResolved;

            public DelayedAttack(AttackBase attack, float delay)
            {
                Attack = attack;
                DelayTimer = new Onyx.TimerValue(delay);

                AIController ownerAi = ComponentUtils.GetComponent<AIController>(Attack.Owner);
                // This subscription advances DelayTimer. Destroy removes it using the same owner
                // lookup, so Destroy must be called once the entry is done.
                TacticalModeManager.SubscribeTimeElapsed(ownerAi, OnTimeElapsed);
            }

            public void Destroy()
            {
                AIController ownerAi = ComponentUtils.GetComponent<AIController>(Attack.Owner);
                TacticalModeManager.UnsubscribeTimeElapsed(ownerAi, OnTimeElapsed);
            }

            private void OnTimeElapsed(Onyx.TimeType timeType, float deltaTime)
            {
                if (DelayTimer.NotifyTimeElapsed(timeType, deltaTime))
                {
                    // Resolves as soon as the timer runs out. When OnyxUpdate later sees the
                    // expired timer, the guard makes its second call do nothing, and it then
                    // unsubscribes.
                    ResolveImmediately();
                }
            }

            public void ResolveImmediately()
            {
                if (!m_attackWasResolved)
                {
                    m_attackWasResolved = true;
                    Attack.ResolveImmediately();
                }
            }
        }

        #endregion

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Resolve delayed attacks
            for (int i = (m_attacksToResolveDelayed.Count - 1); i >= 0; i--)
            {
                DelayedAttack delayedAttack = m_attacksToResolveDelayed[i];
                if (delayedAttack.DelayTimer.IsExpired)
                {
                    delayedAttack.ResolveImmediately();
                    delayedAttack.Destroy();
                    m_attacksToResolveDelayed.RemoveAt(i);
                }
            }

            // Update attacks that are not handled in combat
            for (int i = m_attacks.Count - 1; i >= 0; i--)
            {
                // It's possible for the WeakReference to be stale, so don't crash in that case.
                if (m_attacks[i].IsAlive)
                {
                    AttackBase attack = m_attacks[i].Target as AttackBase;
                    // Relies on the order of the State enum: only states from Entered
                    // through Independent, inclusive, are updated here with frame time.
                    if (attack.CurrentState >= AttackBase.State.Entered &&
                        attack.CurrentState <= AttackBase.State.Independent)
                    {
                        attack.Update(Time.deltaTime);
                    }
                }
                else
                {
                    // Collected attacks are pruned here. This is the only place entries leave the
                    // list.
                    m_attacks.RemoveAt(i);
                }
            }
        }

        public void ResolveAttackOnDelay(AttackBase attack, float delay)
        {
            m_attacksToResolveDelayed.Add(new DelayedAttack(attack, delay));
        }

        /// <summary>
        /// Static and weak, so every allocated attack is listed without being owned. The list is
        /// shared by all manager instances.
        /// </summary>
        private static List<WeakReference> m_attacks = new List<WeakReference>();

        public static AttackBase AllocateAttack(AttackBaseGameData attackData, GameObject owner)
        {
            // Null data logs an error and returns null without creating or registering anything.
            if (attackData == null)
            {
                Debug.LogError("Attempting to allocate an attack with null GameData.");
                return null;
            }

            AttackBase attack = InstantiateAttack(attackData);
            if (attack != null)
            {
                // Owner is set before Initialize, and InstantiateAttack has already set
                // AttackData, so Initialize can read both.
                attack.Owner = owner;
                attack.Initialize();
                m_attacks.Add(new WeakReference(attack));
            }

            return attack;
        }

        private static AttackBase InstantiateAttack(AttackBaseGameData attackData)
        {
            AttackBase attack = null;
            // The is operator also matches derived types. Each more specific data type must
            // therefore be tested before any type it derives from, or it would get the more
            // general attack class.
            if (attackData is GameData.AttackRandomAOEGameData)
            {
                attack = new AttackRandomAOE();
            }
            else if (attackData is GameData.AttackPulsedAOEGameData)
            {
                attack = new AttackPulsedAOE();
            }
            else if (attackData is GameData.AttackAuraGameData)
            {
                attack = new AttackAura();
            }
            else if (attackData is GameData.AttackFirearmGameData)
            {
                attack = new AttackFirearm();
            }
            else if (attackData is GameData.AttackAOEGameData)
            {
                attack = new AttackAOE();
            }
            else if (attackData is GameData.AttackRangedHorizontalGameData)
            {
                attack = new AttackRangedHorizontal();
            }
            else if (attackData is GameData.BeamTeleportAttackGameData)
            {
                attack = new BeamTeleportAttack();
            }
            else if (attackData is GameData.MastersCallAttackGameData)
            {
                attack = new MastersCallAttack();
            }
            else if (attackData is GameData.AttackSummonRandomGameData)
            {
                attack = new AttackSummonRandom();
            }
            else if (attackData is GameData.AttackWallGameData)
            {
                attack = new AttackWall();
            }
            else if (attackData is GameData.AttackGrappleGameData)
            {
                attack = new AttackGrapple();
            }
            else if (attackData is GameData.HazardAttackGameData)
            {
                attack = new HazardAttack();
            }
            else if (attackData is GameData.TeleportAttackGameData)
            {
                attack = new TeleportAttack();
            }
            else if (attackData is GameData.AttackSummonGameData)
            {
                attack = new AttackSummon();
            }
            else if (attackData is GameData.AttackBeamGameData)
            {
                attack = new AttackBeam();
            }
            else if (attackData is GameData.AttackMeleeGameData)
            {
                attack = new AttackMelee();
            }
            else if (attackData is GameData.AttackRangedGameData)
            {
                attack = new AttackRanged();
            }

            if (attack != null)
            {
                attack.AttackData = attackData;
            }
            else
            {
                // Unsupported data yields null, but the preloading below still starts.
                Debug.LogError("Attempting to allocate an attack with an unsupported type: " + GameUtilities.GetDebugNameAndType(attackData) + ".");
            }

            // Start coroutine to preload all visual effects for this attack.
            if (SingletonBehavior<AttackManager>.Instance)
            {
                SingletonBehavior<AttackManager>.Instance.StartCoroutine(PreloadVisualEffectsCoroutine(attackData));
            }
            else
            {
                // With no live manager instance there is nothing to start a coroutine on, so the
                // enumerator is handed to CoroutineUtils.ExecuteAll instead.
                CoroutineUtils.ExecuteAll(PreloadVisualEffectsCoroutine(attackData));
            }

            return attack;
        }

        private static IEnumerator PreloadVisualEffectsCoroutine(AttackBaseGameData attackData)
        {
            // Wait a frame for the attack data to be set.
            yield return null;

            GameData.AttackRangedGameData rangedAttack = attackData as GameData.AttackRangedGameData;
            if (rangedAttack != null && !String.IsNullOrEmpty(rangedAttack.ProjectilePrefab))
            {
                ResourceManager.GetProjectilePrefab(rangedAttack.ProjectilePrefab);
                // Each load is followed by a yield, which spreads preloading over frames at one
                // prefab per frame.
                yield return null;
            }

            if (attackData.VisualEffects != null)
            {
                foreach (AttackBaseVisualEffect visualEffect in attackData.VisualEffects)
                {
                    ResourceManager.GetEffectsPrefab(visualEffect.VisualEffect, attackData);
                    yield return null;
                }
            }
        }
    }
}
