/*
 * An ability that casts itself automatically on the victim when its owner lands a melee critical
 * hit. Its own save data is only a wrapper: Save writes the base class save version and then the
 * base data. Load checks its own version, then reads that inner version and hands the rest of the
 * stream to the base loader.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class EnervatingBlows : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("2ffdd96b-e40b-4aad-bd7e-7d0600712bc3");
        public override Guid GetTypeID() { return TypeID; }

        public const int SaveVersion = 1;
        public override int GetSaveVersion() { return SaveVersion; }

        [NonSerialized]
        private int m_loadVersion;

        [Serializable]
        private class PersistentData
        {
            public PersistentData()
            {
            }
        }

        public EnervatingBlows() : base()
        {
        }

        public override void Save(BinaryWriter writer)
        {
            // This inner version is what LoadVersion1 reads back and passes to base.Load, so the
            // write order here and the read order there must match.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into EnervatingBlows.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // The inner version is read before the base data because Save wrote it first.
            int innerVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, innerVersion);
        }

        public EnervatingBlowsAbilityGameData EnervatingBlowsAbilityData
        {
            // Null when the ability data is some other type.
            get { return GenericAbilityData as EnervatingBlowsAbilityGameData; }
        }

        protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
        {
            // All three conditions must hold: a critical hit, a non-null victim and an AttackMelee
            // attack; ranged crits and hits with no victim do nothing.
            if (args.Damage.IsCriticalHit && args.Victim != null && args.Damage.Attack is AttackMelee)
            {
                CastAutomatically(args.Victim, args.Damage.Attack);
            }
        }

        protected override bool OverrideEffectApplication
        {
            get
            {
                // Always true for this ability, in place of whatever the base class returns.
                return true;
            }
        }
    }

}
