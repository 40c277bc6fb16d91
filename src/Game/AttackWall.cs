/*
 * Builds a wall of traps, one trap per update, out of a BoxCollider trap prefab.
 * PlaceTrap(Vector3) runs first: it picks the wall's start point, direction and rotation, places
 * the first trap and sets m_length to the offset of the next one. UpdateImpl then adds a trap at
 * each step of the box width until m_length reaches the wall length, and clears m_box to stop. A
 * wall either runs straight out from the caster or crosses the target point at right angles to the
 * caster's line, centred on it.
 */
using System;
using Game.GameData;
using UnityEngine;
using System.IO;
using System.Text;
using Game;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    [SerializableAttribute]
    public class AttackWall : HazardAttack
    {
        /// <summary>
        /// Offset along the wall of the next trap; the wall is complete when it reaches the target
        /// length.
        /// </summary>
        private float m_length;
        private Vector3 m_placedPosition;
        /// <summary>
        /// Unit direction along which traps are laid out.
        /// </summary>
        private Vector3 m_wallAngleVec;
        /// <summary>
        /// The prefab's collider. Its x size is the spacing between traps, and a null value means
        /// no more traps are placed.
        /// </summary>
        private BoxCollider m_box;
        private Quaternion m_rotation;
        /// <summary>
        /// Shared ID given to every trap in this wall.
        /// </summary>
        private int m_trapID;

        public static readonly Guid TypeID = new Guid("93422c57-6cca-4f37-a783-e88a3d0cd6de");

        [Serializable]
        private class PersistentData
        {

        }

        public AttackWallGameData AttackWallData
        {
            get { return AttackData as AttackWallGameData; }
        }

        public override string GetAnalyticName()
        {
            return "attack_wall";
        }

        /// <summary>
        /// Places at most one trap per update. Example: for a centred wall of length 10 with box
        /// width 2, offsets run -5, -3, -1, 1, 3 and stop at 5, giving five traps; a wall from the
        /// caster uses offsets 0 through 8.
        /// </summary>
        protected override void UpdateImpl()
        {
            if (m_box != null)
            {
                float wallLength = 0.0f;

                if (AttackWallData.FromCasterPosition)
                {
                    wallLength = GetWallLength();
                }
                else
                {
                    // A centred wall extends half its length on each side of the placed point.
                    wallLength = GetWallLength() / 2;
                }

                if (m_length < (wallLength))
                {
                    Vector3 placementVec = m_placedPosition + m_wallAngleVec * m_length;

                    Trap newTrap = PlaceTrap(TrapPrefab, placementVec, m_rotation, m_trapID, Origin is Consumable);
                    newTrap.SuppressTriggerBark = true;
                    newTrap.IsWallTrap = true;
                    newTrap.Empowered = Empowered;

                    m_length += m_box.size.x;

                    // Need to set the power level of the trap *after* we instantiate it, otherwise the trap power level is going to match the power level of the spawner, not the Empowered value of the wall
                    if(m_ownerStats != null)
                    {
                        newTrap.TrapLevel = m_ownerStats.GetRelatedPowerLevel(this, Empowered);
                    }

                    // When placing multiple traps, we only care about the top trap in the hazard stack
                    CleanupOtherTraps(newTrap);
                }
                else
                {
                    m_box = null;
                }
            }

            base.UpdateImpl();
        }

        /// <summary>
        /// Sets up the wall and places its first trap. Returns null without placing anything when
        /// the prefab has no BoxCollider.
        /// </summary>
        protected override Trap PlaceTrap(Vector3 position)
        {
            Transform ownerTransform = Owner.transform;
            m_box = TrapPrefab.GetComponent<BoxCollider>();
            m_placedPosition = position;

            // A point on the caster is pushed one unit forward, so the direction vectors used
            // below are not zero.
            if (ownerTransform.position == m_placedPosition)
            {
                m_placedPosition += ownerTransform.forward;
            }

            if (AttackWallData.FromCasterPosition)
            {
                m_wallAngleVec = ownerTransform.forward;

                // The wall starts one trap width plus half the caster's own box width in front of
                // the caster, so the first trap sits clear of the caster.
                BoxCollider ownerBox = Owner.GetComponent<BoxCollider>();
                float boxWidth = m_box != null ? m_box.size.x : 0.0f;

                if (ownerBox)
                {
                    boxWidth += ownerBox.size.x * 0.5f;
                }

                m_placedPosition = ownerTransform.position + ownerTransform.forward * boxWidth;
            }
            else
            {
                Vector3 delta = ownerTransform.position - m_placedPosition;
                // The cross product with up gives a horizontal direction at right angles to the
                // caster-to-point line.
                m_wallAngleVec = Vector3.Cross(delta, Vector3.up).normalized;
            }

            Trap result = null;

            if (m_box != null)
            {
                // Every trap faces away from the caster.
                m_rotation = Quaternion.LookRotation((m_placedPosition - ownerTransform.position).normalized);

                if (AttackWallData.FromCasterPosition)
                {
                    m_length = 0;
                }
                else
                {
                    // A centred wall starts at minus half its length, so traps run from -L/2 up to
                    // L/2.
                    m_length = -GetWallLength()/2;
                }

                Vector3 placementVec = m_placedPosition + m_wallAngleVec * m_length;

                m_trapID = PlacedTrapID();
                result = PlaceTrap(TrapPrefab, placementVec, m_rotation, m_trapID, Origin is Consumable);
                result.SuppressTriggerBark = true;
                result.IsWallTrap = true;
                result.Empowered = Empowered;

                // Need to set the power level of the trap *after* we instantiate it, otherwise the trap power level is going to match the power level of the spawner, not the Empowered value of the wall 
                if (m_ownerStats != null)
                {
                    result.TrapLevel = m_ownerStats.GetRelatedPowerLevel(this, Empowered);
                }

                m_length += m_box.size.x;
            }

            // Keeps only the newest trap of the hazard stack active, as in UpdateImpl.
            CleanupOtherTraps(result);

            return result;
        }

        /// <summary>
        /// Wall length from the attack data, which can depend on the owner.
        /// </summary>
        public float GetWallLength()
        {
            return AttackWallData.GetWallLength(Owner);
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }
        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Writes the base save version ahead of the base data; LoadVersion1 reads it back first.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        /// <summary>
        /// Only save version 1 is accepted; any other value throws.
        /// </summary>
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1: LoadVersion1(reader); break;
                default: throw new System.Exception("Invalid version number " + version + " passed into " + "AttackWall" + ".");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);

            base.Load(reader, version);
        }
    }
}
