/*
 * Runs the owner toward its AIController's current target and finishes on arrival. On the world
 * map, arrival also starts an encounter. The first update records the starting point as the
 * retreat position, switches to run speed and paths to where the target stands. Each later Update
 * either re-paths when the target has moved, or tethers back to the retreat position. It tethers
 * when the owner strays past the tether distance, or on the world map when the player and NPC use
 * different transit modes. Trigger and tether distances come from PursueParams when supplied, else
 * from the AIPursueComponent.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.AI
{
    public class PursueState : AIState
    {
        private AIController m_aiController;
        private WorldMapAIController m_worldMapAIController;
        private Mover m_mover;
        private GameObject m_target;
        private AIPursueComponent m_pursueComponent;
        private WorldMapNPC m_npc;

        private Vector3 m_targetPosition = Vector3.zero;

        /// <summary>
        /// This instance is replaced in OnFirstUpdate by the cast of m_params, which yields null
        /// when the params are of another type.
        /// </summary>
        PursueParams m_pursueParams = new PursueParams ();
        private PathingParams m_pathingParams = new PathingParams ();
        private PathingController m_pathingController = new PathingController ();

        public PursueState () : base ()
        {
        }

        public override void Reset ()
        {
            base.Reset ();
            m_aiController = null;
            m_worldMapAIController = null;
            m_mover = null;
            m_target = null;
            m_pursueComponent = null;
            m_npc = null;

            m_targetPosition = Vector3.zero;

            m_pathingParams.Reset ();
            m_pathingController.Reset ();
        }

        public override void OnFirstUpdate ()
        {
            m_npc = Owner.GetComponent<WorldMapNPC> ();

            m_aiController = Owner.GetComponent<AIController> ();
            // The retreat position is recorded before the target check, so it is updated even when
            // the state ends at once.
            m_aiController.RecordRetreatPosition (Owner.transform.position);

            m_worldMapAIController = m_aiController as WorldMapAIController;

            GameObject target = m_aiController.CurrentTarget;
            if (target == null)
            {
                // Cleared so that OnExit does not call RemovePursuer, since AddPursuer was never
                // called on this path.
                m_worldMapAIController = null;
                m_isStateFinished = true;
                return;
            }

            m_mover = Owner.GetComponent<Mover> ();
            m_mover.UseRunSpeed ();
            m_mover.ClearForcedTurnDirection ();
            m_mover.ReachedGoal = false;
            m_mover.enabled = true;
            m_target = target;
            m_pursueComponent = m_aiStateData.Component as AIPursueComponent;
            m_pursueParams = m_params as PursueParams;

            m_pathingParams.Destination = m_target.transform.position;
            // The trigger distance doubles as the arrival distance. For example, with 2, getting
            // within 2 units counts as reaching the target.
            m_pathingParams.ArrivalDistance = m_pursueParams == null ? m_pursueComponent.TriggerDistance : m_pursueParams.TriggerDistance;
            m_pathingParams.MovementType = MovementType.Run;

            m_targetPosition = m_pathingParams.Destination;

            m_pathingController.Init (Owner, m_pathingParams, true);

            // AddPursuer here and RemovePursuer in OnExit keep the world map's pursuer count
            // paired for world-map AIs.
            if (m_worldMapAIController && WorldMapController.Instance != null)
            {
                WorldMapController.Instance.AddPursuer ();
            }
        }

        public override void OnExit ()
        {
            base.OnExit ();

            if (m_mover != null)
            {
                m_mover.UseWalkSpeed ();
            }

            if (m_worldMapAIController && WorldMapController.Instance != null)
            {
                WorldMapController.Instance.RemovePursuer ();
            }
        }

        public override void Update ()
        {
            // Pursuit is frozen during cutscenes and conversations, with no arrival, tether or
            // re-path checks.
            if (GameState.IsCutsceneOrConversationRunning ())
            {
                return;
            }

            if (m_pathingController.ReachedDestination ())
            {
                // Tether clears m_target, so arriving back at the retreat position finishes
                // without an encounter.
                if (m_aiController as WorldMapAIController && m_npc != null && m_target != null)
                {
                    m_npc.Encounter ();
                }
                m_isStateFinished = true;
                return;
            }

            float distanceToRetreatPosition = Onyx.Math.Distance2D (m_mover.transform.position, m_aiController.RetreatPosition);
            // This is a 2D distance from the retreat point. For example, with a tether distance of
            // 10 and the owner 12 units away, Tether runs, and it runs again on every Update while
            // the owner stays beyond that limit.
            if (distanceToRetreatPosition > (m_pursueParams == null ? m_pursueComponent.TetherDistance : m_pursueParams.TetherDistance))
            {
                Tether ();
            }
            else
            {
                if (m_worldMapAIController != null)
                    m_worldMapAIController.WorldMapNPC.IsTethering = false;

                if (m_target != null)
                {
                    if (m_npc != null && WorldMapPlayer.Instance != null && m_target == WorldMapPlayer.Instance.gameObject &&
                        WorldMapPlayer.Instance.CurrentTransitMode != m_npc.CurrentTransitMode)
                    {
                        Tether ();
                    }
                    else if (Onyx.Math.Distance2DSquared (m_targetPosition, m_target.transform.position) > float.Epsilon)
                    {
                        m_pathingParams.Destination = m_target.transform.position;
                        m_targetPosition = m_pathingParams.Destination;
                        m_pathingController.Init (Owner, m_pathingParams, true);
                    }
                }
            }
        }

        /// <summary>
        /// Paths back to the retreat position and drops the target, so no further re-pathing or
        /// encounter follows.
        /// </summary>
        private void Tether ()
        {
            m_pathingParams.Destination = m_aiController.RetreatPosition;
            m_targetPosition = m_pathingParams.Destination;
            m_pathingController.Init (Owner, m_pathingParams, true);
            m_target = null;

            if (m_worldMapAIController != null)
                m_worldMapAIController.WorldMapNPC.IsTethering = true;
        }
    }
}
