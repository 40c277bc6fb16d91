using System;
using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.AI
{
    /// <summary>
    /// Represents the casting state for an AI unit.
    /// </summary>
    public class CastIntroState : AttackIntroState
    {
        private GenericAbility m_ability;
        private TimerValue m_stateTimer = TimerValue.Empty;
        private bool m_beganCastAudio;
        private bool m_castAudioComplete;

        private TacticalMode.TacticalCastFinishedEvent m_castFinishedEvent;

        public GenericAbility Ability
        {
            get { return m_ability; }
        }

        public TimerValue StateTimer
        {
            get { return m_stateTimer; }
        }

        /// <summary>
        /// Reset all fields to their default state in preparation for recycling.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_ability = null;
            m_stateTimer = TimerValue.Empty;
            m_beganCastAudio = false;
            m_castAudioComplete = false;
            m_castFinishedEvent = null;
        }

        /// <summary>
        /// If this is the first update, gather all necessary components and start the cast timer if needed.
        /// </summary>
        public override void OnFirstUpdate()
        {
            ActionParams actionParams = ParentBehavior.AIParams as ActionParams;
            if (actionParams != null && actionParams.CurrentAction != null)
            {
                m_ability = actionParams.CurrentAction.Ability;
            }

            base.OnFirstUpdate();

            // If the cast is a multiround cast, this state is used to wait for
            // any cast audio to finish before being forced to end the turn.
            if (TacticalModeManager.IsInTacticalCombat(OwnerAI) && IsLongCast)
            {
                SetUpLongCast(false);
            }
            else
            {
                m_stateTimer.Type = TimeType.GameTime;
            }
        }

        private void SetUpLongCast(bool isSurpriseRound)
        {
            m_castFinishedEvent = SingletonBehavior<TacticalModeManager>.Instance.StartLongCast(this, isSurpriseRound);
            OwnerAI.PassTurnIfNPC();
            if (PartyManager.IsControllablePartyMember(OwnerAI.PartyMember)
                && SingletonBehavior<TacticalModeManager>.Instance.AutoPassTurns)
            {
                OwnerAI.PassTurn(TacticalMode.PassTurnStyle.Forced);
            }
            SingletonBehavior<TacticalModeManager>.Instance.UnlockTurn(this);

            m_stateTimer.Type = TimeType.None;
        }
        
        /// <summary>
        /// Keep in sync with the animation during the hold portion.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public override void OnTimeElapsed(float deltaTime)
        {
            base.OnTimeElapsed(deltaTime);

            if (m_hasAttackAnimStarted)
            {
                m_stateTimer.NotifyTimeElapsed(TimeType.EffectTime, deltaTime);
            }

            AbilityAudioManager.Instance.SetRTPCValue(SingletonBehavior<GameAudioManager>.Instance.settingsData.AbilityAudioComponent.CastTimeParam, GetNormalizedProgress(), Owner);
        }

        /// <summary>
        /// Performs frame by frame updates.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (m_castFinishedEvent == null && TacticalModeManager.IsInTacticalCombat(OwnerAI) && IsLongCast)
            {
                SetUpLongCast(true);
            }

            if (m_ability.GenericAbilityData.IsCombatOnly && !GameState.InCombat)
            {
                m_actionParams.CurrentAction.IsActionFinished = true;
                m_isStateFinished = true;
            }

            // Once animation has officially begun, we need to start the hold portion of the
            // animation once the duration of animationHoldDuration has expired.
            if (m_hasAttackAnimStarted)
            {
                m_stateTimer.NotifyTimeElapsed(TimeType.GameTime, Time.deltaTime);

                TacticalMode.TacticalCastFinishedEvent castFinishedEvent = SingletonBehavior<TacticalModeManager>.Instance.CurrentEvent as TacticalMode.TacticalCastFinishedEvent;
                bool isTacticalCastActive = castFinishedEvent != null && castFinishedEvent.IsActive && castFinishedEvent.AttackState == this;

                if (m_stateTimer.IsExpired || isTacticalCastActive)
                {
                    // Setting looping to false will allow the AnimationController component to transition out
                    // of the hold portion of the animation when it has finished playing.
                    // The check for !m_isStateFinished is needed to prevent transitioning to hold when the
                    // cast has been resisted but the hold timer has not expired.
                    if (!m_isStateFinished && m_animationController.Loop)
                    {
                        m_animationController.Loop = false;
                    }
                }
            }
        }

        protected override void AttackHitFrame()
        {
            PropagateAbilityConfiguration();

            if (m_ability != null)
            {
                if (m_ability.UsePrimaryOrFullAttack)
                {
                    // If we are using the primary attack as our cast
                    // this state machine will play the attack animation once per
                    // "attack" in the combat.  We need to keep track of
                    // which number attack this primary attack is in the full attack (e.g first attack, third attack, etc)
                    // We will then keep track of what attack number is currently performing the primary attack,
                    // and when it comes time for the attack hit the right state can make sure to fire the right ability.
                    WeaponAttackAbility weaponAbility = m_ability as WeaponAttackAbility;
                    if (weaponAbility != null && m_attack != null)
                    {
                        m_attack.TriggeringAbility = weaponAbility;
                    }

                    if (IsSecondaryAttack)
                    {
                        // Secondary attacks do not pay the ability's resource cost again.
                        m_ability.IgnoreNextResourceCost = true;
                    }

                    m_ability.CastImmediately(m_actionParams.GetTargetObject());
                }
            }

            base.AttackHitFrame();

            m_castAudioComplete = true;
        }

        private void PropagateAbilityConfiguration()
        {
            if (m_ability != null)
            {
                CastAction castAction = m_actionParams.CurrentAction as CastAction;
                if (castAction != null)
                {
                    m_ability.Empowered = castAction.IsEmpowered();
                    m_ability.ShapeAdjust = castAction.GetShapeAdjustValue();
                }
            }
        }

        protected override void PlayCastAudio()
        {
            m_ability.PlayVocalization();

            m_beganCastAudio = true;
        }

        protected override void PlayAttackAnimation()
        {
            if (m_ability != null)
            {
                if (m_ability.UsePrimaryOrFullAttack)
                {
                    WeaponAttackAbility weaponAbility = m_ability as WeaponAttackAbility;
                    if (weaponAbility != null && m_attack != null)
                    {
                        m_attack.TriggeringAbility = weaponAbility;
                    }
                }
            }

            base.PlayAttackAnimation();

            if (m_attack != null)
            {
                m_stateTimer = new TimerValue (m_attack.GetAnimationLoopTime());
            }
            m_animationController.Loop = true;
        }

        public override void OnExit()
        {
            if (m_beganCastAudio && !m_castAudioComplete)
            {
                AbilityAudioManager.Instance.PlayEndCastEarly(m_ability, Owner);
            }

            if (!m_reachedHitFrame)
            {
                if (m_ability != null)
                {
                    if (m_ability.UsePrimaryOrFullAttack)
                    {
                        WeaponAttackAbility weaponAbility = m_ability as WeaponAttackAbility;
                        if (weaponAbility != null && m_attack != null)
                        {
                            m_attack.TriggeringAbility = null;
                        }
                    }
                }

                if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(Owner))
                {
                    Console.AddMessage(GuiStringTable.Format(
                      GuiStrings.Major_SpellFumblesStrings,
                      CharacterStatsUtility.NameColored(Owner),
                      IDisplayNameUtilities.GetName(m_ability)), Owner);

                    GameUtilities.FireVisualEffect(Game.GameData.AbilitySettingsGameData.Instance.FizzleEffect, Game.GameData.AbilitySettingsGameData.Instance.FizzleAttachPoint, Game.GameData.EffectAttachMode.Attach, null, Owner.transform.position, 1.0f, Owner.transform.rotation, Owner, null, EffectMeshType.None, false);
                }
            }

            SingletonBehavior<TacticalModeManager>.Instance.FinishLongCast(this);

            base.OnExit();
        }
    }
}
