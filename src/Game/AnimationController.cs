/*
 * Drives a character's animation: the action it plays (attack, reload, ambient), the reaction it
 * is in (hit, knockdown, jump...), its stances and the animator parameters the AI sets (combat,
 * health, target distance, sneaking). Animations run on a clock: an action lasts ActionDuration
 * divided by its speed and fires its hit event halfway through; a reaction lasts ReactionDuration;
 * looping ones last until cleared. The animation events (hit, jump start, targetable, ...) are
 * raised from that clock, so the AI states that wait on them go on whether or not an animator
 * with clips is there to play them: an action hides the off-hand slot while it plays; an attack
 * goes invisible, teleports and goes visible again just before its hit (only a teleporting
 * attack acts on these), then its grapple hit follows the hit; an ambient action triggers its
 * first script event at its hit; a character becomes untargetable when it starts an emerge
 * animation (EmergeIndex above 0) and targetable again when that ends.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class AnimationController : OnyxBehavior
    {
        public enum AnimationTrigger { CancelLastAttack, Miss, KnockBackProne, AmbientExit }

        /// <summary>An animator parameter the animation code copies between controllers.</summary>
        public struct AnimationParameter
        {
            public int Hash;
            public AnimatorControllerParameterType Type;

            public AnimationParameter(string name, AnimatorControllerParameterType type)
            {
                Hash = Animator.StringToHash(name);
                Type = type;
            }
        }

        public static readonly AnimationParameter[] s_AllAnimationParameters =
        {
            new AnimationParameter("InCombat", AnimatorControllerParameterType.Bool),
            new AnimationParameter("Health", AnimatorControllerParameterType.Float),
            new AnimationParameter("InjuryCount", AnimatorControllerParameterType.Int),
            new AnimationParameter("TargetDistance", AnimatorControllerParameterType.Float),
            new AnimationParameter("Sneaking", AnimatorControllerParameterType.Bool),
            new AnimationParameter("PrimaryStance", AnimatorControllerParameterType.Int),
            new AnimationParameter("SecondaryStance", AnimatorControllerParameterType.Int),
            new AnimationParameter("StatusEffect", AnimatorControllerParameterType.Int),
            new AnimationParameter("Environment", AnimatorControllerParameterType.Int),
        };

        /// <summary>Seconds an action animation lasts at speed 1.</summary>
        public float ActionDuration = 1f;
        /// <summary>Seconds a reaction lasts unless it loops.</summary>
        public float ReactionDuration = 1f;

        public bool Loop;
        public bool Instant;
        public bool InCombat;
        public bool IsActionQueued;
        public bool IsAnimationFrozen;
        public bool IsTalking;
        public float Health = 1f;
        public int InjuryCount;
        public float HitAngle;
        public float TargetDistance;
        public float ReloadTime;
        public int DialogueVariation;
        public int EmergeIndex = -1;
        public int JumpVariation;
        public float RandomInterval { get; private set; }

        public event Action<GameObject> OnEventHit;
        public event Action<GameObject> OnEventIncomingAttack;
        public event Action<GameObject> OnEventTeleport;
        public event Action<GameObject> OnEventGoVisible;
        public event Action<GameObject> OnEventGoInvisible;
        public event Action<GameObject> OnEventAttachTarget;
        public event Action<GameObject> OnEventDetachTarget;
        public event Action<GameObject> OnEventGrappleHit;
        public event Action<GameObject, int> OnEventVFX;
        public event Action<GameObject, int> OnEventClearVFX;
        public event Action<GameObject, string> OnEventAudio;
        public event Action<GameObject> OnEventFootstep;
        public event Action<GameObject> OnEventJostle;
        public event Action<GameObject, Weapon> OnEventParry;
        public event Action<GameObject, EquipmentSlot> OnEventShowSlot;
        public event Action<GameObject, EquipmentSlot> OnEventHideSlot;
        public event Action<GameObject> OnTargetableToggled;
        public event Action<GameObject> OnTargetableOn;
        public event Action<GameObject> OnTargetableOff;
        public OnyxEvent<GameObject> OnEventJumpStart = new OnyxEvent<GameObject>();
        public OnyxEvent<GameObject, int> OnEventTriggerScript = new OnyxEvent<GameObject, int>();

        private readonly AnimationPlayer m_animPlayer = new AnimationPlayer();
        private readonly List<AmbientAnimationGameData> m_ambientAnimations = new List<AmbientAnimationGameData>();
        private AnimationType m_currentType = AnimationType.None;
        private int m_currentVariation;
        private float m_actionTime;
        private float m_timeScale = 1f;
        private bool m_hitFired;
        private ReactionType m_reaction = ReactionType.None;
        private float m_reactionTime;
        private int m_primaryStance, m_secondaryStance;
        private StatusEffectAnimType m_statusEffect;
        private EnvironmentAnimType m_environment;
        private bool m_sneaking;
        private readonly List<KeyValuePair<int, float>> m_delayedTriggers = new List<KeyValuePair<int, float>>();
        private bool m_slotHidden;
        private bool m_emerging;

        public AnimationPlayer AnimPlayer { get { return m_animPlayer; } }
        public Animator Avatar { get { return m_animPlayer.Avatar; } }
        public bool IsInitialized { get; private set; }
        public AnimationType CurrentAnimationType { get { return m_currentType; } }
        public AnimationType DesiredAnimationType { get { return m_currentType; } }
        public ReactionType CurrentReaction { get { return m_reaction; } }
        /// <summary>The speed the current action plays at (1 is normal).</summary>
        public float TimeScale { get { return m_timeScale; } }
        public bool IsPlayingIdle { get { return m_currentType == AnimationType.None && m_reaction == ReactionType.None; } }
        public bool IsPlayingIdleOrFidget { get { return IsPlayingIdle; } }

        /// <summary>Seconds the current action lasts at normal speed: a reload as long as the reload takes.</summary>
        private float ActionLength { get { return m_currentType == AnimationType.Reload && ReloadTime > 0f ? ReloadTime : ActionDuration; } }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            RandomInterval = UnityEngine.Random.value;
            BindComponents();
        }

        public static Animator GetPrimaryAnimator(GameObject obj)
        {
            return obj == null ? null : obj.GetComponentInChildren<Animator>();
        }

        public void BindComponents()
        {
            Animator animator = GetPrimaryAnimator(gameObject);
            if (animator != null) m_animPlayer.BindComponents(animator);
            IsInitialized = true;
        }

        /// <summary>Sets the body type parameters of a freshly built character.</summary>
        public void InitBodyType()
        {
            BindComponents();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (IsAnimationFrozen) return;
            float dt = Time.deltaTime;
            m_animPlayer.SetBool(s_AllAnimationParameters[0].Hash, InCombat);
            m_animPlayer.SetFloat(s_AllAnimationParameters[1].Hash, Health);
            m_animPlayer.SetInteger(s_AllAnimationParameters[2].Hash, InjuryCount);
            m_animPlayer.SetFloat(s_AllAnimationParameters[3].Hash, TargetDistance);

            for (int i = m_delayedTriggers.Count - 1; i >= 0; i--)
            {
                float left = m_delayedTriggers[i].Value - Time.deltaTime;
                if (left > 0f) { m_delayedTriggers[i] = new KeyValuePair<int, float>(m_delayedTriggers[i].Key, left); continue; }
                m_animPlayer.SetTrigger(m_delayedTriggers[i].Key);
                m_delayedTriggers.RemoveAt(i);
            }

            if (m_emerging != EmergeIndex > 0)
            {
                m_emerging = EmergeIndex > 0;
                if (m_emerging) { if (OnTargetableOff != null) OnTargetableOff(gameObject); }
                else if (OnTargetableOn != null) OnTargetableOn(gameObject);
            }

            if (m_currentType != AnimationType.None)
            {
                // The off hand is the one an action such as drinking or using an object needs: chosen here, as no clip says it.
                if (!m_slotHidden && m_currentType != AnimationType.Ambient && OnEventHideSlot != null) { m_slotHidden = true; OnEventHideSlot(gameObject, EquipmentSlot.SecondaryWeapon); }
                m_actionTime += dt * m_timeScale;
                if (!m_hitFired && (Instant || m_actionTime >= ActionLength * 0.5f))
                {
                    m_hitFired = true;
                    if (m_currentType == AnimationType.Attack)
                    {
                        if (OnEventGoInvisible != null) OnEventGoInvisible(gameObject);
                        if (OnEventTeleport != null) OnEventTeleport(gameObject);
                        if (OnEventGoVisible != null) OnEventGoVisible(gameObject);
                        if (OnEventIncomingAttack != null) OnEventIncomingAttack(gameObject);
                    }
                    if (OnEventHit != null) OnEventHit(gameObject);
                    if (m_currentType == AnimationType.Attack && OnEventGrappleHit != null) OnEventGrappleHit(gameObject);
                    if (m_currentType == AnimationType.Ambient) OnEventTriggerScript.Trigger(gameObject, 1);
                }
                if (m_actionTime >= ActionLength)
                {
                    if (Loop) { m_actionTime = 0f; m_hitFired = false; }
                    else { m_currentType = AnimationType.None; ShowHiddenSlot(); }
                }
            }

            if (m_reaction != ReactionType.None && !Loop)
            {
                m_reactionTime += dt;
                if (m_reactionTime >= ReactionDuration) m_reaction = ReactionType.None;
            }
        }

        public void PlayAnimation(AnimationType type, int variation) { PlayAnimation(type, variation, 1f, false); }

        public void PlayAnimation(AnimationType type, int variation, float speed, bool offhand)
        {
            m_currentType = type;
            m_currentVariation = variation;
            m_actionTime = 0f;
            m_hitFired = false;
            m_timeScale = Mathf.Max(speed, 0.01f);
            m_animPlayer.TimeScale = m_timeScale;
            Loop = false;
        }

        public bool IsPlayingAnimation(AnimationType type, int variation) { return m_currentType == type && m_currentVariation == variation; }

        public bool IsPlayingAnimation(AnimationType type, AttackVariationGameData variation) { return variation != null && IsPlayingAnimation(type, variation.Index); }

        /// <summary>True between the request of an action and its start; actions start at once here.</summary>
        public bool IsAnimationPending() { return false; }

        private void ShowHiddenSlot()
        {
            if (!m_slotHidden) return;
            m_slotHidden = false;
            if (OnEventShowSlot != null) OnEventShowSlot(gameObject, EquipmentSlot.SecondaryWeapon);
        }

        public void ClearCurrentAnimation()
        {
            ShowHiddenSlot();
            m_currentType = AnimationType.None;
            m_actionTime = 0f;
            m_hitFired = false;
            m_timeScale = 1f;
        }

        public void ClearAnimationTypes() { ClearCurrentAnimation(); ClearReactions(); }

        public void CancelAction()
        {
            PlayTrigger(AnimationTrigger.CancelLastAttack);
            ClearCurrentAnimation();
        }

        public void Interrupt()
        {
            ClearCurrentAnimation();
            PlayReaction(ReactionType.Hit);
        }

        public void ClearInterrupt()
        {
            if (m_reaction == ReactionType.Hit) m_reaction = ReactionType.None;
        }

        public void PlayReaction(ReactionType reaction)
        {
            m_reaction = reaction;
            m_reactionTime = 0f;
            if (reaction == ReactionType.Jump) OnEventJumpStart.Trigger(gameObject);
        }

        /// <summary>Ends the reactions and the current clip: the dead state calls it on entering, as a death's reaction replaces the clip (whose hit then never comes).</summary>
        public void ClearReactions() { ClearCurrentAnimation(); m_reaction = ReactionType.None; }

        public void PlayTrigger(AnimationTrigger trigger)
        {
            m_animPlayer.SetTrigger(Animator.StringToHash(trigger.ToString()));
            if (trigger == AnimationTrigger.AmbientExit) m_ambientAnimations.Clear();
        }

        public void PlayDelayedTrigger(int triggerHash, float delay) { m_delayedTriggers.Add(new KeyValuePair<int, float>(triggerHash, delay)); }

        public void PlayDodge() { PlayReaction(ReactionType.Hit); }
        public void PlayFlinch() { PlayReaction(ReactionType.Hit); }
        public void PlayEquip() { PlayTrigger(AnimationTrigger.CancelLastAttack); }

        public void PlayParry(Weapon weaponToParryAgainst)
        {
            if (OnEventParry != null) OnEventParry(gameObject, weaponToParryAgainst);
        }

        public bool AddAmbientAnimation(AmbientAnimationGameData ambient, bool startInMiddle)
        {
            if (ambient == null) return false;
            if (!m_ambientAnimations.Contains(ambient)) m_ambientAnimations.Add(ambient);
            m_currentType = AnimationType.Ambient;
            m_actionTime = startInMiddle ? ActionDuration * 0.5f : 0f;
            Loop = true;
            return true;
        }

        public void RemoveAmbientAnimation(AmbientAnimationGameData ambient)
        {
            m_ambientAnimations.Remove(ambient);
            if (m_ambientAnimations.Count == 0 && m_currentType == AnimationType.Ambient) ClearCurrentAnimation();
        }

        public bool IsPlayingAmbient() { return m_currentType == AnimationType.Ambient; }

        public void SetPrimaryStance(int stance) { m_primaryStance = stance; m_animPlayer.SetInteger(s_AllAnimationParameters[5].Hash, stance); }
        public void SetSecondaryStance(int stance) { m_secondaryStance = stance; m_animPlayer.SetInteger(s_AllAnimationParameters[6].Hash, stance); }

        public void SetSneaking(bool sneaking) { m_sneaking = sneaking; m_animPlayer.SetBool(s_AllAnimationParameters[4].Hash, sneaking); }
        public void SetStatusEffect(StatusEffectAnimType type) { m_statusEffect = type; m_animPlayer.SetInteger(s_AllAnimationParameters[7].Hash, (int)type); }
        public void SetEnvironment(EnvironmentAnimType type) { m_environment = type; m_animPlayer.SetInteger(s_AllAnimationParameters[8].Hash, (int)type); }
    }
}
