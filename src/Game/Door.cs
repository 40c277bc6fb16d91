/*
 * A door: an OCL that blocks the way while shut. Characters path to one of its two safe points,
 * one on each side; a door opened by someone passing can be scheduled to close (and lock again)
 * after a while, once no one stands in its doorway.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Door : OCL
    {
        public static new readonly System.Guid TypeID = new System.Guid("699f8524-4f3e-4619-9630-07970ceca466");
        public override System.Guid GetTypeID() { return TypeID; }
        public static List<Door> DoorList = new List<Door>();

        /// <summary>How far in front of and behind the door its safe points lie.</summary>
        public float SafePointDistance = 1f;
        /// <summary>Half the width of the doorway.</summary>
        public float DoorwayHalfWidth = 1f;

        private float m_closeTimer = -1f;
        private OCLState m_closeState;

        protected override void OnyxEnable() { base.OnyxEnable(); if (!DoorList.Contains(this)) DoorList.Add(this); }
        protected override void OnyxDisable() { DoorList.Remove(this); base.OnyxDisable(); }

        public Vector3 GetSafePointFront() { return transform.position + transform.forward * SafePointDistance; }
        public Vector3 GetSafePointBack() { return transform.position - transform.forward * SafePointDistance; }

        /// <summary>Doors swing open at once here.</summary>
        public bool IsFinishedOpening() { return CurrentState == OCLState.Open; }

        public bool IsAnyMoverIntersectingNavMeshObstacle()
        {
            foreach (Mover mover in Mover.Movers)
            {
                Vector3 local = transform.InverseTransformPoint(mover.transform.position);
                if (Mathf.Abs(local.x) <= DoorwayHalfWidth + mover.Radius && Mathf.Abs(local.z) <= mover.Radius) return true;
            }
            return false;
        }

        public void ScheduleAutomaticClose(OCLState closeState, float delay, GameObject opener)
        {
            m_closeState = closeState;
            m_closeTimer = delay;
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (m_closeTimer < 0f) return;
            m_closeTimer -= Time.deltaTime;
            if (m_closeTimer > 0f || IsAnyMoverIntersectingNavMeshObstacle()) return;
            m_closeTimer = -1f;
            Close(null);
            if (m_closeState == OCLState.Locked) Lock();
        }
    }
}
