/*
 * Plays a reaction on the owner's AnimationController and maps the reaction type to an audio event
 * for the AudioAIState base. With PlayOnce, the state finishes once the controller's current
 * reaction differs from the one requested. Without it, the reaction loops. When CanAct is false,
 * each Update during the owner's tactical turn shows the effect name, if there is one, and forces
 * the turn to pass. The controller is fetched in OnEnter and its reactions are cleared on exit.
 */
using UnityEngine;
using System;
using Onyx;
using Game.GameData;

namespace Game.AI
{
    public class PlayReactionState : AudioAIState
    {
        protected AnimationController m_animController;
        AIPlayReactionComponent m_playReactionComponent;

        public PlayReactionState ()
            : base ()
        {
        }

        /// <summary>
        /// Always true here. A subclass that returns false makes Update pass the owner's turns
        /// while the state is active.
        /// </summary>
        public virtual bool CanAct
        {
            get { return true; }
        }

        public virtual string EffectName
        {
            get
            {
                StatusEffectInstanceParams instanceParams = m_params as StatusEffectInstanceParams;
                // Empty when the params are not StatusEffectInstanceParams, and Update then skips
                // the warning.
                return instanceParams == null ? String.Empty : instanceParams.GetEffectName ();
            }
        }

        public override void Reset ()
        {
            base.Reset ();
            m_animController = null;
            m_playReactionComponent = null;
        }

        protected virtual ReactionType GetReactionType ()
        {
            return m_playReactionComponent.ReactionType;
        }

        protected virtual bool GetPlayOnce ()
        {
            return m_playReactionComponent.PlayOnce;
        }

        protected override AnimationAIAudioEventType GetAudioEventType ()
        {
            ReactionType react = GetReactionType ();
            AnimationAIAudioEventType audioEvent = AnimationAIAudioEventType.None;
            // Dead and Deadprone both map to Death, and any reaction type not listed stays None.
            switch (react)
            {
                case ReactionType.None:
                    audioEvent = AnimationAIAudioEventType.None;
                    break;
                case ReactionType.Hit:
                    audioEvent = AnimationAIAudioEventType.HitReact;
                    break;
                case ReactionType.Stun:
                    audioEvent = AnimationAIAudioEventType.Stunned;
                    break;
                case ReactionType.Dead:
                case ReactionType.Deadprone:
                    audioEvent = AnimationAIAudioEventType.Death;
                    break;
                case ReactionType.Standup:
                    audioEvent = AnimationAIAudioEventType.Standup;
                    break;
                case ReactionType.Knockdown:
                    audioEvent = AnimationAIAudioEventType.Knockdown;
                    break;
                case ReactionType.GroundImpact:
                    audioEvent = AnimationAIAudioEventType.GroundImpact;
                    break;
                case ReactionType.PushedBack:
                    audioEvent = AnimationAIAudioEventType.PushedBack;
                    break;
                case ReactionType.PulledForward:
                    audioEvent = AnimationAIAudioEventType.PulledForward;
                    break;
                case ReactionType.Jump:
                    audioEvent = AnimationAIAudioEventType.Jump;
                    break;
            }

            return audioEvent;
        }

        public override void OnEnter ()
        {
            base.OnEnter ();
            m_animController = Owner.GetComponent<AnimationController> ();
            if (m_animController == null)
            {
                // This is only logged. Every later use of m_animController checks for null, so the
                // state then does nothing visible.
                Debug.LogError ("'" + Owner.name + "' tried to enter PlayReactionState but does not have an AnimationController.", Owner);
            }
        }

        public override void OnFirstUpdate ()
        {
            // The component must be cached before GetReactionType and GetPlayOnce are called
            // below, because both read it.
            m_playReactionComponent = m_aiStateData.Component as AIPlayReactionComponent;
            if (m_animController != null)
            {
                m_animController.ClearCurrentAnimation ();
                m_animController.PlayReaction (GetReactionType ());
                // Loop is the inverse of PlayOnce, so a reaction that is not play-once repeats
                // until the state exits.
                m_animController.Loop = !GetPlayOnce ();
            }

            base.OnFirstUpdate ();
        }

        public override void Update ()
        {
            // For example, if Knockdown was requested and the controller has moved on to another
            // reaction or to none, the state finishes. With no controller, it never finishes this
            // way.
            if (GetPlayOnce () && m_animController != null && m_animController.CurrentReaction != GetReactionType ())
            {
                m_isStateFinished = true;
            }

            // The finished check prevents a turn pass on the same update the reaction completes.
            if (!CanAct && !m_isStateFinished &&
                OwnerAI != null && (TacticalModeManager.Instance.WhoseTurn == OwnerAI))
            {
                string effectName = EffectName;
                if (!String.IsNullOrEmpty (effectName))
                {
                    UI.UIPopcornTextManager.ShowWarning (EffectName, Owner, 1.0f);
                }
                OwnerAI.PassTurn (Game.TacticalMode.PassTurnStyle.Forced);
            }

            base.Update ();
        }

        public override void OnExit ()
        {
            if (m_animController != null)
            {
                m_animController.ClearReactions ();
            }

            base.OnExit ();
        }

        public override string GetDebugText ()
        {
            return base.GetDebugText () + "\nReaction - " + GetReactionType ().ToString ();
        }
    }
}
