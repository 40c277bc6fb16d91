/*
 * NavigationPath holds one path query's result in two forms: the raw nav-mesh corners with
 * per-corner link flags, and the corners of the navigation path that is actually followed. Clear
 * empties both and marks the status invalid. InitializeNavMeshPath then records the nav-mesh
 * result. One navigation initializer fills the followed path: the pathing-network vertices
 * (complete or partial), or a straight copy of the nav-mesh corners. Every initializer appends
 * rather than replaces, so Clear must run before a NavigationPath instance is reused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    public class NavigationPath
    {
        private NavMeshPathStatus m_navigationPathStatus;
        private Vector2 m_closestUnreachablePosition;
        private float m_closestPossibleDistance;
        private float m_pathDistance;

        /// <summary>
        /// Corner lists and link-flag lists are kept index-aligned: flag i says whether corner i
        /// belongs to an off-mesh link.
        /// </summary>
        private List<Vector3> m_navMeshCorners = new List<Vector3>(20);
        private List<bool> m_navMeshCornersLink = new List<bool>(20);
        private List<Vector3> m_navigationCorners = new List<Vector3>(20);
        private List<bool> m_navigationCornersLink = new List<bool>(20);

        public List<Vector3> NavigationCorners
        {
            get { return m_navigationCorners; }
        }

        public NavMeshPathStatus Status
        {
            get { return m_navigationPathStatus; }
        }

        public Vector2 ClosestUnreachablePosition
        {
            get { return m_closestUnreachablePosition; }
        }

        public float ClosestPossibleDistance
        {
            get { return m_closestPossibleDistance; }
        }

        public float PathDistance
        {
            get { return m_pathDistance; }
        }

        public NavigationPath()
        {
            Clear();
        }

        public void Clear()
        {
            m_navMeshCorners.Clear();
            m_navMeshCornersLink.Clear();

            m_navigationCorners.Clear();
            m_navigationCornersLink.Clear();

            // PathInvalid is the state until an initializer sets a status.
            m_navigationPathStatus = NavMeshPathStatus.PathInvalid;

            m_pathDistance = 0.0f;
            m_closestPossibleDistance = 0.0f;
            // Vector3.zero converts implicitly to Vector2 here.
            m_closestUnreachablePosition = Vector3.zero;
        }

        public void InitializeNavMeshPath(IList<Vector3> corners, List<NavMeshInfo.OffMeshLinkInfo> cornersLink,
            NavMeshPathStatus status)
        {
            m_navMeshCorners.AddRange(corners);

            for (int i = 0, count = cornersLink.Count; i < count; ++i)
            {
                NavMeshInfo.OffMeshLinkInfo linkInfo = cornersLink[i];
                // A corner counts as a link when its OffMeshLinkInfo entry is non-null.
                m_navMeshCornersLink.Add(linkInfo != null);
            }

            m_navigationPathStatus = status;
        }

        public void InitializeNavigationPathComplete(List<PathingNetwork.Vertex> corners)
        {
            for (int i = 0, count = corners.Count; i < count; ++i)
            {
                m_navigationCorners.Add(corners[i].NavMeshPosition);
                m_navigationCornersLink.Add(corners[i].IsNavMeshLink);
            }

            // PathDistance is the sum of Onyx.Math.Distance2D over consecutive corners, for
            // example segments of 3 and 4 give 7. Zero or one corner leaves it at 0.
            for (int i = 1; i < m_navigationCorners.Count; ++i)
            {
                m_pathDistance += Onyx.Math.Distance2D(m_navigationCorners[i - 1], m_navigationCorners[i]);
            }

            m_navigationPathStatus = NavMeshPathStatus.PathComplete;
        }

        public void InitializeNavigationPathPartial(List<PathingNetwork.Vertex> corners,
            PathingNetwork.Vertex closestUnreachableVertex)
        {
            for (int i = 0, count = corners.Count; i < count; ++i)
            {
                m_navigationCorners.Add(corners[i].NavMeshPosition);
                m_navigationCornersLink.Add(corners[i].IsNavMeshLink);
            }

            m_closestUnreachablePosition = closestUnreachableVertex.Position;
            // corners must be non-empty, since its last entry is the destination. For example, a
            // destination at (0,0) and an unreachable vertex at (3,4) give a distance of 5.
            Vector2 destination = corners[corners.Count - 1].Position;
            m_closestPossibleDistance = (destination - closestUnreachableVertex.Position).magnitude;

            m_navigationPathStatus = NavMeshPathStatus.PathPartial;
        }

        public void InitializeNavigationPathClear()
        {
            // This uses the corners stored by InitializeNavMeshPath, so that call must come first.
            // PathDistance is not computed on this route.
            m_navigationCorners.AddRange(m_navMeshCorners);
            m_navigationCornersLink.AddRange(m_navMeshCornersLink);

            m_navigationPathStatus = NavMeshPathStatus.PathComplete;
        }

        public void DrawDebug()
        {
            for (int i = 1, count = m_navigationCorners.Count; i < count; ++i)
            {
                // Draws one arrow per segment, so fewer than two corners draw nothing.
                GUIHelper.DrawArrow(m_navigationCorners[i - 1], m_navigationCorners[i], Color.white);
            }
        }
    }
}
