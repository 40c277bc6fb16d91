/*
 * Walks a pet to a random spot near its summoner, or near itself when no summoner is found, and
 * finishes on arrival. OnFirstUpdate tries up to 30 random points on a ring around that centre. It
 * keeps the first point that has line of sight from the centre and maps onto the nav mesh. If no
 * attempt succeeds, the state finishes without moving. Otherwise Update ticks the
 * PathingController until it reports the destination reached.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
    public class PetInvestigateState : AIState
    {
        private PathingParams m_pathingParams = new PathingParams ();
        private PathingController m_pathingController = new PathingController ();
        const float minRange = 3.5f;
        const float maxRange = 4.5f;
        const float arrivalDistance = 0.5f;

        public PetInvestigateState () : base ()
        {

        }

        public override void Reset ()
        {
            base.Reset ();
            m_pathingParams.Reset ();
            m_pathingController.Reset ();
        }

        public override void OnFirstUpdate ()
        {
            GameObject destObject = SummonedCharacter.FindSummoner (Owner);
            if (destObject == null) {
                destObject = Owner;
            }

            Mover mover = Owner.GetComponent<Mover> ();

            int maxAngeleTries = 30;
            bool foundDestination = false;
            Vector3 validPos = destObject.transform.position;

            for (int index = 0; index < maxAngeleTries && !foundDestination; ++index) {
                // A normalized random direction scaled by a random length in [minRange, maxRange].
                // For example, direction (0.6, 0.8) with length 4 gives a 2D offset of (2.4, 3.2)
                // before conversion by ToVector3.
                m_pathingParams.Destination = destObject.transform.position + Onyx.Math.ToVector3 (Random.insideUnitCircle.normalized * Random.Range (minRange, maxRange));
                bool hasLineOfSight = GameUtilities.LineofSight (destObject.transform.position, m_pathingParams.Destination);
                // validPos is overwritten on every try, so only the snapped point from the
                // successful try is used below.
                bool hasValidPos = NavMeshUtility.GetPositionOnNavMesh (m_pathingParams.Destination, mover, out validPos);
                foundDestination = hasLineOfSight && hasValidPos;
            }
            if (!foundDestination) {
                m_isStateFinished = true;
                return;
            }
            // The raw sampled point is replaced by its nav mesh position.
            m_pathingParams.Destination = validPos;
            m_pathingParams.MovementType = MovementType.Walk;
            m_pathingParams.ArrivalDistance = arrivalDistance;

            mover.enabled = true;
            m_pathingController.Init (Owner, m_pathingParams, true);
        }

        public override void Update ()
        {
            m_pathingController.Update ();

            if (m_pathingController.ReachedDestination ()) {
                m_isStateFinished = true;
                return;
            }
        }
    }
}
