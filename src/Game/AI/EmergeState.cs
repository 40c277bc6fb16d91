/*
 * Runs the emerge step of an AI owner. OnEnter fires the OnEmerge script event, marks the owner
 * inactive through EmergeLurkState.SetIsActive and flags its AIController as emerging. Update ends
 * the state once the animation controller is back to idle or fidget. OnExit makes the owner active
 * again; that call also clears the emerging flag.
 */
using Game.GameData;

namespace Game.AI
{
    public class EmergeState : AudioAIState
    {
        protected AnimationController m_animController = null;

        public EmergeState()
        {
        }

        public override bool BlockPathing
        {
            get
            {
                return false;
            }
        }

        protected override AnimationAIAudioEventType GetAudioEventType()
        {
            return AnimationAIAudioEventType.Emerge;
        }

        public override void Reset()
        {
            base.Reset();

            m_animController = null;
        }

        public override void OnEnter()
        {
            ScriptEvent scriptEvent = Owner.GetComponent<ScriptEvent>();
            if (scriptEvent != null)
            {
                scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnEmerge);
            }

            m_animController = Owner.GetComponent<AnimationController>();

            // SetIsActive(false) makes the owner untargetable, disables its Faction and sets
            // threat and stealth view elements off, so the creature cannot be engaged mid-emerge.
            EmergeLurkState.SetIsActive(Owner, false);

            AIController aiController = Owner.GetComponent<AIController>();
            if (aiController != null)
            {
                // Set after SetIsActive(false), which leaves this flag untouched;
                // SetIsActive(true) on exit is what sets it back to false.
                aiController.IsEmerging = true;
            }
            base.OnEnter();
        }

        public override void OnFirstUpdate()
        {
            base.OnFirstUpdate();
        }

        public override void Update()
        {
            base.Update();

            // Check exit conditions:
            if (!m_isStateFinished)
            {
                // The emerge animation decides the length of the state: once it hands back to idle
                // or fidget, the emerge is over. The check is skipped if base.Update already
                // finished the state.
                if (m_animController.IsPlayingIdleOrFidget)
                {
                    m_isStateFinished = true;
                }
            }
        }

        public override void OnExit()
        {
            // NOTE: need to reset the animation frame here, in case the
            // animation did not finish (which can happen due to weirdness with
            // AnimationModule time stuff).
            m_animController.EmergeIndex = 0;

            // SetIsActive(true) restores targetability, Faction, threat, stealth view elements and
            // scanning, and sets IsEmerging to false.
            EmergeLurkState.SetIsActive(Owner, true);

            base.OnExit();
        }
    }
}
