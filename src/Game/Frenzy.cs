/*
 * Defines the frenzy ability, which adds nothing to the base ability's behaviour apart from its
 * own type ID and a versioned save wrapper. Save writes the base class's version, then the base
 * data. Load with version 1 reads that version back and passes it to base.Load, so the two methods
 * must stay in step.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class Frenzy : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("33721c6e-46bf-48f4-9fee-a49bf170fc94");

        [Serializable]
        private class PersistentData
        {
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        // Save version numbers
        public const int SaveVersion = 1;

        // The version we were loading into the current instance
        [NonSerialized]
        private int m_loadVersion;

        public override int GetSaveVersion()
        {
            return Frenzy.SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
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
            // Only version 1 is accepted; other numbers throw before any bytes are consumed from
            // the reader.
            switch (m_loadVersion)
            {
                case 1: ///////////////////////////////
                    {
                        LoadVersion1(reader);

                        break;
                    }
                default:
                    {
                        throw new Exception("Invalid version number " + version + " passed into Frenzy.");
                    }
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // This is the base class version written by Save, not Frenzy's own SaveVersion.
            int abilityVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, abilityVersion);
        }
    }
}
