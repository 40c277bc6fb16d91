/*
 * Punishes disengagement attacks. After damage is dealt with a disengagement attack that neither
 * missed nor grazed, the ability casts itself automatically at that damage's victim and passes the
 * attack along. Ordinary attacks, grazes and misses never trigger it. Persistence carries only the
 * base ability data: the base save version is written first, and LoadVersion1 reads it back in the
 * same order before loading the base.
 */
using UnityEngine;
using System;
using System.IO;
using Onyx;
using Game.GameData;
using System.Text;

namespace Game
{
    /// <summary>
    /// A GenericAbility specializing in providing any disengagement 
    /// attackers with some bad status effects.
    /// </summary>
    [System.Serializable]
    public class CripplingGuard : GenericAbility
    {
        //---------------
        // Persistence
        //---------------
        public const int SaveVersion = 1;

        /// <summary>
        /// Set from the version passed to Load and used only to choose the load path.
        /// </summary>
        [System.NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Fixed identity returned by GetTypeID for this ability type.
        /// </summary>
        public static readonly System.Guid TypeID = new Guid("474ba970-364a-40af-97e2-db0aac8570a1"); // CripplingGuard

        //------------------------------------------
        public override Guid GetTypeID()
        {
            return TypeID;
        }

        //------------------------------------------
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        //------------------------
        [System.Serializable]
        private class PersistentData
        {
        }

        //------------------------------------------
        public override void Save(System.IO.BinaryWriter writer)
        {
            // The base save version is written first; LoadVersion1 expects this int before the
            // base data.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        //------------------------------------------
        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        //------------------------------------------
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion: LoadVersion1(reader); break;
                // Only version 1 is readable; any other version aborts the load with an exception.
                default: throw new Exception("Invalid version number " + version + " passed into CripplingGuard.");
            }
        }

        //------------------------------------------
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            //EMPTY
        }

        //------------------------------------------
        void LoadVersion1(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, baseVersion);
        }

        //---------------

       
        protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
        {
            //Def: someone we attack
            if (args.Victim != null && !args.Damage.IsGraze && !args.Damage.IsMiss && args.Damage.Attack.IsDisengagementAttack)
            {
                // Target(This is the victim): attacker
                // AbilityOwner:  attacker's defender
                CastAutomatically(args.Victim, args.Damage.Attack); // Casting the ability; we need to define the target as the attacker of the defender
            }

        }

        protected override bool OverrideEffectApplication
        {
            get { return true; }
        }
    }
} // namespace Game
