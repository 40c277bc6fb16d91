/*
 * The fog of war over the current area map. Revealers (the party members, and any other source of
 * sight) uncover a circle around them: a point inside a revealer's line of sight is visible now,
 * and a point that has ever been uncovered stays revealed. Revealed ground is kept in a grid of
 * cells, saved per scene beside the save game's other current files. With the fog disabled every
 * point counts as visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Onyx;
using UnityEngine;

namespace Game
{
    public class FogOfWar : SingletonBehavior<FogOfWar>
    {
        /// <summary>Something that uncovers the fog around a position.</summary>
        public class Revealer
        {
            public bool RevealOnly;
            public float LOSDistance;
            public Vector3 WorldPos;
            public Transform Target;
            public bool RequiresRefresh;
            public bool TriggersBoxColliders;

            public Vector3 Position { get { return Target != null ? Target.position : WorldPos; } }
        }

        /// <summary>Edge length of a fog cell, in metres.</summary>
        public float CellSize = 1f;

        public static bool Disabled;

        public bool DebugActive;

        private readonly List<Revealer> m_revealers = new List<Revealer>();
        private readonly HashSet<long> m_revealed = new HashSet<long>();
        private bool m_updatePending;

        public Revealer AddRevealer(bool revealOnly, float losDistance, Vector3 worldPos, Transform target, bool requiresRefresh, bool triggersBoxColliders)
        {
            Revealer revealer = new Revealer { RevealOnly = revealOnly, LOSDistance = losDistance, WorldPos = worldPos, Target = target, RequiresRefresh = requiresRefresh, TriggersBoxColliders = triggersBoxColliders };
            m_revealers.Add(revealer);
            Reveal(revealer);
            return revealer;
        }

        public void RemoveRevealer(Revealer revealer) { m_revealers.Remove(revealer); }

        /// <summary>Gives every active party member a revealer of the party's sight radius.</summary>
        public void SetupPartyMemberRevealers()
        {
            foreach (PartyMember member in SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers())
                if (member != null) member.CreateFogRevealer();
        }

        /// <summary>Uncovers the ground around the revealers now rather than on the next update.</summary>
        public void WaitForFogUpdate()
        {
            for (int i = 0; i < m_revealers.Count; i++) Reveal(m_revealers[i]);
            m_updatePending = false;
        }

        public void QueueDisable() { Disabled = true; }
        public void QueueEnable() { Disabled = false; m_updatePending = true; }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            for (int i = 0; i < m_revealers.Count; i++)
                if (m_updatePending || m_revealers[i].RequiresRefresh || m_revealers[i].Target != null) Reveal(m_revealers[i]);
            m_updatePending = false;
        }

        private void Reveal(Revealer revealer)
        {
            Vector3 center = revealer.Position;
            int r = Mathf.CeilToInt(revealer.LOSDistance / CellSize);
            int cx = Mathf.FloorToInt(center.x / CellSize), cz = Mathf.FloorToInt(center.z / CellSize);
            float rsq = revealer.LOSDistance * revealer.LOSDistance;
            for (int x = -r; x <= r; x++)
                for (int z = -r; z <= r; z++)
                    if ((x * x + z * z) * CellSize * CellSize <= rsq) m_revealed.Add(Key(cx + x, cz + z));
        }

        private static long Key(int x, int z) { return ((long)x << 32) ^ (uint)z; }

        private long KeyOf(Vector3 point) { return Key(Mathf.FloorToInt(point.x / CellSize), Mathf.FloorToInt(point.z / CellSize)); }

        /// <summary>True where a revealer sees the point now.</summary>
        public bool PointVisible(Vector3 point)
        {
            if (Disabled) return true;
            for (int i = 0; i < m_revealers.Count; i++)
            {
                Revealer revealer = m_revealers[i];
                if (Onyx.Math.Distance2DSquared(point, revealer.Position) <= revealer.LOSDistance * revealer.LOSDistance) return true;
            }
            return false;
        }

        public bool PointFullyVisible(Vector3 point) { return PointVisible(point); }

        public bool PointFullyOrPartiallyVisible(Vector3 point) { return PointVisible(point) || PointRevealed(point); }

        /// <summary>True where the ground has been uncovered at some time.</summary>
        public bool PointRevealed(Vector3 point) { return Disabled || m_revealed.Contains(KeyOf(point)); }

        public static bool IsFullyVisible(Vector3 point) { return Instance == null || Instance.PointFullyVisible(point); }

        private static string FogFile(string sceneName)
        {
            return FileUtility.CombinePath(SaveLoadUtils.WorkingSaveGamePath, sceneName.ToLowerInvariant() + ".fog");
        }

        public void Save(string sceneName)
        {
            string file = FogFile(sceneName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(m_revealed.Count);
                foreach (long key in m_revealed) writer.Write(key);
            }
        }

        public void Load(string sceneName)
        {
            m_revealed.Clear();
            string file = FogFile(sceneName);
            if (!File.Exists(file)) return;
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++) m_revealed.Add(reader.ReadInt64());
            }
        }
    }
}
