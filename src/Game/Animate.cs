/*
 * Plays a Unity Animation on a linked object when this object is used, after firing the use audio
 * and running the base use logic. Saving and loading add no fields of their own: the binary format
 * is a version number followed by the base data, and loading passes that number back to the base
 * loader.
 */
using UnityEngine;
using Onyx;
using System.IO;
using System;
using Newtonsoft.Json;
using System.Text;

namespace Game
{
    [Serializable]
    public class Animate : UsableWithExposedRadius
    {
        #region FIELDS

        /// <summary>
        /// Use plays this object's Animation component, so the field must be assigned and the
        /// object must carry an Animation component.
        /// </summary>
        public GameObject target;

        #endregion

        #region CONSTRUCTION

        public Animate() : base()
        {
        }

        #endregion

        #region Type Metadata

        public static readonly Guid TypeID = new Guid("a1317fff-f9a5-489e-8a62-803e3e1349af");
        public override Guid GetTypeID()
        {
            return TypeID;
        }

        #endregion

        #region Save and Load
        [NonSerialized]
        private int m_loadVersion;
        public const int SaveVersion = 1;
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            // Written before the base data so that LoadVersion1 can read it back and pass it to
            // base.Load.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        [Serializable]
        private class PersistentData
        {
        }

        public override void Load(BinaryReader reader, Int32 version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into Animate.");
            }
        }
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            Int32 idToLoadMeFrom = PersistentUtils.ReadInt(reader);
            base.Load(reader, idToLoadMeFrom);
        }
        #endregion

        #region OVER-RIDDEN BASE CLASS METHODS

        public override bool Use(GameObject user)
        {
            FireUseAudio();
            base.Use(user);
            // This runs after base.Use, so the audio and the base logic happen first. The method
            // returns true whatever base.Use returned.
            target.GetComponent<Animation>().Play();

            return true;
        }

        #endregion
    }
}
