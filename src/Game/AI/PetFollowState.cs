/*
 * Moves a pet toward the object its AIController reports it should follow, and finishes on arrival
 * or at once when there is nothing to follow. A PathingController drives the owner's Mover toward
 * the summoner. The pet walks when near and runs when the squared distance exceeds the component's
 * run threshold. A MovementBlocked handler snaps the pet onto the nav mesh toward the summoner
 * when the goal is unreachable.
 */
using Game.GameData;
using Onyx;
using UnityEngine;
using System;
using Game.TacticalMode;

namespace Game.AI
{
    public class PetFollowState : AIState
    {
        private PathingParams m_pathingParams = new PathingParams ();
        private PathingController m_pathingController = new PathingController ();
        private GameObject m_summoner;
        private Mover m_mover;
        AIPetFollowComponent m_followComponent;

        const float runDistanceSq = 6 * 6;
        const float arrivalDistance = 1.5f;

        public PetFollowState () : base ()
        {

        }

        public override void Reset ()
        {
            // The handler is detached while the controller still exposes its Mover, which is why
            // this comes ahead of the controller's Reset below.
            if (m_pathingController.Mover != null) {
                m_pathingController.Mover.OnMovementBlocked -= OnMovementBlocked;
            }
            base.Reset ();
            m_summoner = null;
            m_mover = null;
            m_followComponent = null;
            m_pathingParams.Reset ();
            m_pathingController.Reset ();
        }

        public override void OnFirstUpdate ()
        {
            var aiController = Owner.GetComponent<AIController> ();
            GameObject summoner = aiController.GetFollowObject ();
            // With no follow target, the state finishes immediately without enabling the Mover or
            // starting a path.
            if (summoner == null) {
                m_isStateFinished = true;
                return;
            }
            m_summoner = summoner;
            m_mover = Owner.GetComponent<Mover> ();
            m_followComponent = m_aiStateData.Component as AIPetFollowComponent;

            m_pathingParams.Target = m_summoner;
            m_pathingParams.ArrivalDistance = m_followComponent.ArrivalDistance;

            // Both sides are squared distances. For example, if RunDistanceSq is 36 and the pet is
            // 7 units away, 49 > 36 selects Run.
            if (GetSqrDistanceToSummoner () > m_followComponent.RunDistanceSq) {
                m_pathingParams.MovementType = MovementType.Run;
            }
            else {
                m_pathingParams.MovementType = MovementType.Walk;
            }
            m_mover.enabled = true;
            m_pathingController.Init (Owner, m_pathingParams, true);
            // Let's look for when our path fails
            m_pathingController.Mover.OnMovementBlocked += OnMovementBlocked;
        }

        void OnMovementBlocked (object sender, EventArgs e)
        {
            // Once the owner is gone, the handler can only detach itself and do nothing else.
            if (Owner == null) {
                if (sender is GameObject) {
                    m_mover.OnMovementBlocked -= OnMovementBlocked;
                }
                return;
            }
            UnityEngine.AI.NavMeshHit hit;
            //Keep trying until we can make our way back to the Summoner. Don't give up
            if (m_mover.GoalUnreachable && NavMeshUtility.Raycast (m_summoner.transform.position, Owner.transform.position, out hit, m_mover)) {
                // The ray runs from the summoner back toward the owner. The nav mesh hit point
                // becomes the owner's new position, placing the pet somewhere reachable between
                // the two.
                Owner.transform.position = hit.position;
            }
        }

        public override void Update ()
        {
            // This switch is one-way: once running, the pet never drops back to Walk within this
            // state.
            if (m_pathingController.GetMovementType () != MovementType.Run && GetSqrDistanceToSummoner () > m_followComponent.RunDistanceSq) {
                m_pathingController.SetMovementType (MovementType.Run);
            }
            m_pathingController.Update ();

            if (m_pathingController.ReachedDestination ()) {
                m_isStateFinished = true;
                return;
            }
        }

        /// <summary>
        /// Returns 0 when there is no summoner, so the run threshold can never be exceeded in that
        /// case.
        /// </summary>
        private float GetSqrDistanceToSummoner ()
        {
            if (m_summoner != null) {
                return (m_summoner.transform.position - Owner.transform.position).sqrMagnitude;
            }
            return 0f;
        }
    }
}
