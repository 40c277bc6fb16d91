/*
 * A ranged attack with a firearm: it holds a clip of shots; each shot fired uses one, and an empty
 * firearm must be reloaded (over its reload time, which status effects lengthen or shorten) before
 * it can fire again. The reload state counts the remaining time down and calls Reload at the end.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    public class AttackFirearm : AttackRanged
    {
        public static new readonly Guid TypeID = new Guid("7e2b5d18-c4a9-4f36-8d0e-2b9f6a1c3e45");
        public new const int SaveVersion = 1;

        private int m_shotsFired;

        /// <summary>Seconds of reloading still to do when a reload was interrupted.</summary>
        public float RemainingReloadTime { get; set; }

        public AttackFirearmGameData AttackFirearmData { get { return AttackData as AttackFirearmGameData; } }

        private int ClipSize { get { return AttackFirearmData != null ? System.Math.Max(1, AttackFirearmData.ClipSize) : 1; } }

        /// <summary>True when every shot in the clip has been fired.</summary>
        public bool RequiresReload { get { return m_shotsFired >= ClipSize; } }

        public AdjustedValue GetReloadTime(StatBreakdown breakdown = null)
        {
            return AttackFirearmData != null ? AttackFirearmData.GetReloadTime(this, Owner, breakdown) : 0f;
        }

        public void Reload()
        {
            m_shotsFired = 0;
            RemainingReloadTime = 0f;
        }

        /// <summary>Ready as any attack is, leaving aside whether it is loaded.</summary>
        public bool IsBaseReady() { return base.IsReady(); }

        public override bool IsReady() { return !RequiresReload && base.IsReady(); }

        protected override void HitFrameImpl()
        {
            base.HitFrameImpl();
            m_shotsFired++;
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteInt(writer, m_shotsFired);
            PersistentUtils.WriteFloat(writer, RemainingReloadTime);
        }

        public override void Load(BinaryReader reader, int version)
        {
            base.Load(reader, PersistentUtils.ReadInt(reader));
            m_shotsFired = PersistentUtils.ReadInt(reader);
            RemainingReloadTime = PersistentUtils.ReadFloat(reader);
        }
    }
}
