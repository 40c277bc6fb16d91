/*
 * Marks ranged attacks that use horizontal ranged game data and keeps their own type ID, analytic
 * name and save versioning, while all firing behaviour comes from AttackRanged.
 */
using System;
using Game.GameData;
using System.IO;
using System.Text;
using Game;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    [Serializable]
    public class AttackRangedHorizontal : AttackRanged
    {
        public static readonly Guid TypeID = new Guid("6c37f81e-e9b7-4800-befb-399503b27255");

        [Serializable]
        private class PersistentData
        {
        }

        /// <summary>
        /// Typed view of AttackData; null if the data is another type.
        /// AttackRanged.TargetDirectionOnly checks for this data type.
        /// </summary>
        public AttackRangedHorizontalGameData AttackRangedHorizontalData
        {
            get { return AttackData as AttackRangedHorizontalGameData; }
        }

        public override string GetAnalyticName()
        {
            return "attack_rangedHorizontal";
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Writes the base class's save version before the base data, matching LoadVersion1.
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
        /// Only save version 1 loads; any other value throws.
        /// </summary>
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1: LoadVersion1(reader); break;
                default: throw new System.Exception("Invalid version number " + version + " passed into " + "AttackRangedHorizontal" + ".");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        /// <summary>
        /// Reads the base version back and lets the base loader parse its own data.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);

            base.Load(reader, version);
        }
    }
}
