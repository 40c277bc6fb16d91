/*
 * Holds one note's title, text and game-time timestamp in a private PersistentData object, exposed
 * through properties, and saves and loads them through binary and JSON streams. Binary saving
 * writes the title, the text, the timestamp's own save version and then the timestamp. Load
 * registers the entry with SaveLoadManager and then picks a reader by the version passed in.
 * TimestampNow stamps the note with the current world time, and GetTreeListDisplayName supplies
 * its name for tree lists.
 */
using System;
using System.IO;
using System.Text;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class NoteEntry : IPersistentData, IPersistentDataJson, ITreeListContent
    {
        public static readonly Guid TypeID = new Guid("77e8f724-6931-4ce2-84b9-1cead2c8b40b");

        // Note: Don't forget to update NoteEntry.SaveVersion in GameSettings.asset  !!!!!!!
        public const int SaveVersion = 2;

        /// <summary>
        /// This is the version captured on Load().  It should be used instead of NoteEntry.SaveVersion when using
        /// a Loading Manager to synchronize object loads.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion = 0;

        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public string Title = string.Empty;
            [NonSerialized]
            public string Text = string.Empty;
            [NonSerialized]
            public GameDateTime Timestamp = new GameDateTime();
        }
        [HideInInspector]
        private PersistentData m_persistentNoteEntry = new PersistentData();

        public string Title
        {
            get { return m_persistentNoteEntry.Title; }
            set { m_persistentNoteEntry.Title = value; }
        }

        public string Text
        {
            get { return m_persistentNoteEntry.Text; }
            set { m_persistentNoteEntry.Text = value; }
        }

        public GameDateTime Timestamp
        {
            get { return m_persistentNoteEntry.Timestamp; }
            set { m_persistentNoteEntry.Timestamp = value; }
        }

        // Note: Don't forget to update NoteEntry.SaveVersion in GameSettings.asset  !!!!!!!
        public virtual Guid GetTypeID()
        {
            return TypeID; // MUST BE UNIQUE PER COMPONENT
        }
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public virtual void PreSave()
        {
        }
        public virtual void PostLoad()
        {
        }
        public virtual bool ShouldSave()
        {
            return true;
        }
        /// <summary>
        /// The write order here must match LoadVersion2: title, text, the timestamp's version int,
        /// then the timestamp data; any change to the order breaks reading of existing saves.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteString(writer, m_persistentNoteEntry.Title);
            PersistentUtils.WriteString(writer, m_persistentNoteEntry.Text);
            PersistentUtils.WriteInt(writer, m_persistentNoteEntry.Timestamp.GetSaveVersion());
            m_persistentNoteEntry.Timestamp.PreSave();
            m_persistentNoteEntry.Timestamp.Save(writer);
        }
        /// <summary>
        /// Title and text are each followed by a comma, but nothing is written after the
        /// timestamp's JSON, so the caller closes or separates the object.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonString(writer, "Title", m_persistentNoteEntry.Title);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonString(writer, "Text", m_persistentNoteEntry.Text);
            PersistentUtils.WriteJsonComma(writer);
            //write timstamp
            m_persistentNoteEntry.Timestamp.PreSave();
            m_persistentNoteEntry.Timestamp.SaveJson(writer);
        }

        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;

            // Registration happens before the version switch, so an entry with an unknown version
            // is registered and then throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 2:
                    LoadVersion2(reader);
                    break;
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    {
                        throw new Exception("Invalid version number " + version + " passed into NoteEntry.");
                    }
            }
        }
        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            // Nothing is read from jsonReader; the entry is registered as version 1 and keeps its
            // current field values.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        private void LoadVersion2(BinaryReader reader)
        {
            m_persistentNoteEntry.Title = PersistentUtils.ReadString(reader);
            m_persistentNoteEntry.Text = PersistentUtils.ReadString(reader);
            // The timestamp's version is stored inline by Save and passed on so the timestamp can
            // pick its own layout.
            int dataVersion = PersistentUtils.ReadInt(reader);
            m_persistentNoteEntry.Timestamp.Load(reader, dataVersion);
        }

        /// <summary>
        /// Version 1 data has no title, so Title keeps its current value, which is an empty string
        /// for a newly built entry.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentNoteEntry.Text = PersistentUtils.ReadString(reader);
            int dataVersion = PersistentUtils.ReadInt(reader);
            m_persistentNoteEntry.Timestamp.Load(reader, dataVersion);
        }

        public void TimestampNow()
        {
            Timestamp = SingletonBehavior<WorldTime>.Instance.CurrentTime;
        }

        public string GetTreeListDisplayName()
        {
            string name = Title;
            // A null or empty title falls back to GUI string 171, so tree lists never show a blank
            // name.
            if (string.IsNullOrEmpty(name))
            {
                name = GuiStringTable.GetText(171);
            }

            return name;
        }
    }
}
