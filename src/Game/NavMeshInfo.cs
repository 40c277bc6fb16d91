/*
 * What the scene's nav mesh holds beyond walkable ground: its off-mesh links (jumps, ladders, doors
 * between areas), each from a start to an end point, and the areas at the two ends of a link
 * (the edges a character lines up on to take it). Each scene's NavMeshInfo registers its links
 * while enabled; a path step from one end of a link to the other is taking the link.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
    public class NavMeshInfo : OnyxBehavior
    {
        [System.Serializable]
        public class OffMeshLinkInfo
        {
            public Vector3 Start;
            public Vector3 End;
            public bool BiDirectional = true;
            public int AreaIndex = -1;
        }

        [System.Serializable]
        public class OffMeshAreaInfo
        {
            public Vector3 StartSideLeft;
            public Vector3 StartSideRight;
            public Vector3 EndSideLeft;
            public Vector3 EndSideRight;
        }

        /// <summary>How close a path corner must be to a link end to count as that end.</summary>
        public const float LinkEndTolerance = 0.25f;

        public OffMeshLinkInfo[] Links = new OffMeshLinkInfo[0];
        public OffMeshAreaInfo[] Areas = new OffMeshAreaInfo[0];

        private static readonly List<NavMeshInfo> s_active = new List<NavMeshInfo>();

        protected override void OnyxEnable() { base.OnyxEnable(); if (!s_active.Contains(this)) s_active.Add(this); }
        protected override void OnyxDisable() { s_active.Remove(this); base.OnyxDisable(); }

        private static bool Near(Vector3 a, Vector3 b) { return Onyx.Math.Distance2DSquared(a, b) <= LinkEndTolerance * LinkEndTolerance; }

        public static OffMeshLinkInfo TryGetOffMeshLinkInfo(Vector3 from, Vector3 to)
        {
            foreach (NavMeshInfo info in s_active)
                foreach (OffMeshLinkInfo link in info.Links)
                    if ((Near(from, link.Start) && Near(to, link.End)) || (link.BiDirectional && Near(from, link.End) && Near(to, link.Start))) return link;
            return null;
        }

        public static bool IsOffMeshLink(Vector3 from, Vector3 to) { return TryGetOffMeshLinkInfo(from, to) != null; }

        public static OffMeshAreaInfo GetOffMeshAreaInfo(int areaIndex)
        {
            foreach (NavMeshInfo info in s_active)
                if (areaIndex >= 0 && areaIndex < info.Areas.Length) return info.Areas[areaIndex];
            return null;
        }
    }
}
