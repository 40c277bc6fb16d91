/*
 * Flee variant that runs a townie to the guard stored in the flee params. It stops once that guard
 * is investigating or fighting. At that point it pins the flee position to the guard's spot and
 * clears the guard. FleeState still handles running, waypoint reservation and help requests.
 */
using Game.GameData;
namespace Game.AI
{
    public class FleeToGuardState : FleeState
    {
        private Faction m_guard;

        public FleeToGuardState()
        {
        }

        public override void Reset()
        {
            base.Reset();
            m_guard = null;
        }

        public override void OnFirstUpdate()
        {
            base.OnFirstUpdate();

            m_guard = m_fleeParams.Guard;

            // With no guard the state is marked finished, but the reacting flag and barks below
            // still run in this same update.
            if (m_guard == null)
            {
                // Guard disappeared before we got there. Reacting didn't happen.
                m_isStateFinished = true;
            }

            // Start barks:
            if (m_townie)
            {
                m_townie.IsReacting = true;
            }
            ChatterManager.Instance.StartNPCReactiveBarkChatter(Game.GameData.ChatterEventType.Flee, Owner);

        }

        public override void Update()
        {
            base.Update();
            if (m_guard != null)
            {
                // Either condition means the guard is already responding, so fleeing any further
                // is unnecessary.
                if (m_guard.AIController.GetCurrentBehaviorType() ==AIBehaviorType.Investigate ||
                    m_guard.AIController.IsFighting)
                {
                    // Guard will come to the townie's aid.
                    // townie should remain stationary.
                    m_fleeParams.Position = m_guard.transform.position;
                    // Clearing the shared params' guard stops the same guard from being picked up
                    // again from these params.
                    m_fleeParams.Guard = null;
                    m_isStateFinished = true;
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            // Reset townie state
            if (m_townie)
            {
                m_townie.IsReacting = false;
            }
        }
    }
}
