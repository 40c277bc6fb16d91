/*
 * Freezes the owner in place while it is paralyzed. The first update caches the owner's
 * AnimationController and Mover, freezes the animation and adds a frozen effect to movement, and
 * OnExit undoes both. The supplied TimerParams is advanced only through OnTimeElapsed. While that
 * timer has not expired, each Update during the owner's tactical turn shows a warning and forces
 * the turn to pass.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.AI
{
    public class ParalyzedState : AudioAIState
    {
        private AnimationController m_animationController;
        private Mover m_mover;

        public ParalyzedState ()
            : base ()
        {
        }

        protected override AnimationAIAudioEventType GetAudioEventType ()
        {
            return AnimationAIAudioEventType.Paralyzed;
        }

        public override void Reset ()
        {
            // Cleared so that a reused state instance does not keep references to a previous
            // owner's components.
            m_animationController = null;
            m_mover = null;

            base.Reset ();
        }

        public override void OnFirstUpdate ()
        {
            base.OnFirstUpdate ();
            m_animationController = Owner.GetComponent<AnimationController> ();
            m_mover = Owner.GetComponent<Mover> ();
            m_animationController.IsAnimationFrozen = true;
            m_mover.AddFrozenEffect ();
        }

        public override void OnTimeElapsed (float deltaTime)
        {
            base.OnTimeElapsed (deltaTime);

            TimerParams timerParams = Params as TimerParams;
            if (timerParams != null)
                timerParams.UpdateTimer (deltaTime);
        }

        public override void Update ()
        {
            base.Update ();

            TimerParams timerParams = Params as TimerParams;
            // If Params is not a TimerParams, the turn is never forced to pass here. The check
            // against WhoseTurn means the pass happens only on the owner's own tactical turn.
            if (timerParams != null && !timerParams.IsTime () &&
                OwnerAI != null && (TacticalModeManager.Instance.WhoseTurn == OwnerAI))
            {
                StatusEffectInstanceParams statusEffctParams = m_params as StatusEffectInstanceParams;

                // The warning falls back to a fixed string-table entry when the params are not
                // StatusEffectInstanceParams.
                UI.UIPopcornTextManager.ShowWarning (statusEffctParams == null ? GuiStringTable.GetText (1128) : statusEffctParams.GetEffectName (), Owner, 1.0f);
                OwnerAI.PassTurn (Game.TacticalMode.PassTurnStyle.Forced);
            }
        }

        public override void OnExit ()
        {
            // The null checks cover an exit that happens before OnFirstUpdate has fetched the
            // components.
            if (m_animationController != null)
                m_animationController.IsAnimationFrozen = false;
            if (m_mover != null)
                m_mover.RemoveFrozenEffect ();
            base.OnExit ();
        }
    }
}
