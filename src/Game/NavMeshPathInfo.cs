/*
 * Keeps a copy of a NavMeshPath's corners, a parallel list flagging which segments are off-mesh
 * links, and the summed Math.Distance2D length between consecutive corners. Initialize must run
 * first, because UpdateCornersFromUnity reads m_path. SetOverrideCorners fills the same lists from
 * caller data, and Status then reports the supplied status instead of Unity's. ClearCorners drops
 * any override and rebuilds from the emptied Unity path.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    /// <summary>
    /// Wrapper around NavMeshPath so we can keep extra information like distance, or modify the corners.
    /// </summary>
    public class NavMeshPathInfo
    {
        #region public methods

        /// <summary>
        /// Clears all corners and marks the path as invalid.
        /// </summary>
        public void ClearCorners()
        {
            m_isOverride = false;
            m_overridePathStatus = NavMeshPathStatus.PathInvalid;
            if (m_path != null)
            {
                m_path.ClearCorners();
                UpdateCornersFromUnity();
            }
        }

        /// <summary>
        /// Every link flag is set false here, so ContainsOffMeshLink returns false for overridden
        /// corners. With three corners, two segment lengths are summed.
        /// </summary>
        public void SetOverrideCorners(IList<Vector3> corners, NavMeshPathStatus pathStatus)
        {
            m_isOverride = true;
            m_overridePathStatus = pathStatus;
            m_pathDistance = 0f;
            m_corners.Clear();
            m_cornersLink.Clear();
            m_corners.AddRange(corners);
            for (int i = 0; i < m_corners.Count; ++i)
            {
                m_cornersLink.Add(false);
                // The last corner has no following segment, so it adds no distance but still gets
                // a flag, keeping m_cornersLink the same length as m_corners.
                if (i < m_corners.Count - 1)
                {
                    m_pathDistance += Math.Distance2D(m_corners[i], m_corners[i + 1]);
                }
            }
        }

        public void Initialize()
        {
            // Creating another path even though we have one in NavMeshUtility so that we can allocate our own memory.
            m_path = new NavMeshPath();

            UpdateCornersFromUnity();
        }

        public void UpdateCornersFromUnity()
        {
            m_corners.Clear();
            m_cornersLink.Clear();
            m_pathDistance = 0.0f;
            m_isOverride = false;
            m_overridePathStatus = m_path.status;

            // The static buffer is shared with other NavMeshUtility queries, so corners are copied
            // out at once. Only as many corners as the buffer holds can be read.
            Vector3[] corners = NavMeshUtility.s_corners;
            int count = m_path.GetCornersNonAlloc(corners);

            // Copy the corners out of the shared static buffer so that no array gets allocated.
            for (int i = 0; i < count; ++i)
            {
                m_corners.Add(corners[i]);
            }

            for (int i = 0; i < count; ++i)
            {
                bool isOffMeshLink = false;
                // A flag at index i describes the segment from corner i to corner i+1; the final
                // corner's flag stays false.
                if (i < count - 1)
                {
                    isOffMeshLink = NavMeshInfo.IsOffMeshLink(m_corners[i], m_corners[i + 1]);
                    m_pathDistance += Math.Distance2D(m_corners[i], m_corners[i + 1]);
                }
                m_cornersLink.Add(isOffMeshLink);
            }
        }

        public bool ContainsOffMeshLink()
        {
            for (int i = 0, count = m_cornersLink.Count; i < count; ++i)
            {
                if (m_cornersLink[i])
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region public properties

        public NavMeshPath NavMeshPath { get { return m_path; } }
        public System.Collections.Generic.List<Vector3> Corners { get { return m_corners; } }
        public System.Collections.Generic.List<bool> CornersLink { get { return m_cornersLink; } }
        public float PathDistance { get { return m_pathDistance; } }

        /// <summary>
        /// An override status wins over m_path.status until UpdateCornersFromUnity or ClearCorners
        /// resets m_isOverride.
        /// </summary>
        public NavMeshPathStatus Status
        {
            get
            {
                if (m_isOverride)
                {
                    return m_overridePathStatus;
                }
                return m_path.status;
            }
        }

        #endregion

        #region private fields
        private NavMeshPath m_path;
        private float m_pathDistance;
        private bool m_isOverride;
        private NavMeshPathStatus m_overridePathStatus = NavMeshPathStatus.PathInvalid;
        /// <summary>
        /// Capacity 50 matches the size of NavMeshUtility.s_corners.
        /// </summary>
        private System.Collections.Generic.List<Vector3> m_corners = new System.Collections.Generic.List<Vector3>(50);
        private System.Collections.Generic.List<bool> m_cornersLink = new System.Collections.Generic.List<bool>(50);
        #endregion
    }
}
