/*
 * Holds the settings for one pathing request: a destination point or target object, the arrival
 * distance, movement type, door and line-of-sight rules, an optional speed override and an
 * optional fixed path.
 */
using UnityEngine;

using Game.GameData;

namespace Game.AI
{
    public class PathingParams
    {
        public Vector3 Destination;

        public GameObject Target;
        public bool IsTargetWaypoint;

        public float ArrivalDistance;

        public MovementType MovementType;

        public bool OpensBlockingDoors = true;
        public bool RecloseBlockingDoors;
        public bool RequiresLOS;

        public bool OverrideSpeed;
        public float OverrideSpeedValue;

        public Vector3[] ForcedPath;

        public PathingParams()
        {
            Reset();
        }

        /// <summary>
        /// Restores every field to the constructor's defaults so an instance can be reused: doors
        /// open by default, everything else is cleared or zeroed.
        /// </summary>
        public void Reset()
        {
            Destination = Vector3.zero;
            Target = null;
            IsTargetWaypoint = false;
            ArrivalDistance = 0f;
            MovementType = MovementType.None;
            OpensBlockingDoors = true;
            RecloseBlockingDoors = false;
            RequiresLOS = false;
            OverrideSpeed = false;
            OverrideSpeedValue = 0f;
            ForcedPath = null;
        }
    }
}
