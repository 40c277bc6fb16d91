/*
 * A titled page of note entries that saves and loads itself for the save system. The binary form
 * is the title, an entry count, and then one record per entry: save version, type GUID, then the
 * entry's own data. Loading reads those fields back in the same order, creating each entry from
 * its GUID. The JSON form writes the title and then an array of entry objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game {
  [Serializable]
  public class NotesPage : IPersistentData, IPersistentDataJson {
    public static readonly Guid TypeID = new Guid("49dd4e54-5834-477f-8f69-da19843b7458");

    public const int SaveVersion = 1;

    [NonSerialized]
    int m_loadVersion;

    [HideInInspector]
    PersistentData m_persistentNotesPage = new PersistentData();
    #region IPersistentData

    [Serializable]
    class PersistentData {
      /// <summary>
      /// The title starts empty rather than null, so a new page can be written without a null
      /// check.
      /// </summary>
      [NonSerialized] public string Title = string.Empty;
      /// <summary>
      /// Both fields are NonSerialized, so engine serialization skips them; they are stored only
      /// through Save and SaveJson.
      /// </summary>
      [NonSerialized] public List<NoteEntry> Entries = new List<NoteEntry>();
    }

    public Guid GetTypeID() {
      return TypeID;
    }

    public int GetSaveVersion() {
      return SaveVersion;
    }

    public string Title
    {
        get { return m_persistentNotesPage.Title; }
        set { m_persistentNotesPage.Title = value; }
    }
    public List<NoteEntry> Entries
    {
        get { return m_persistentNotesPage.Entries; }
        set { m_persistentNotesPage.Entries = value; }
    }

    public void PreSave() {
    }

    public void PostLoad() {
    }

    public bool ShouldSave() {
      return true;
    }

    public void Save(BinaryWriter writer) {
      // The title is written before the entry count; LoadVersion1 reads these fields in the same
      // order, and any other order would misread the data.
      PersistentUtils.WriteString(writer, m_persistentNotesPage.Title);

      PersistentUtils.WriteInt(writer, m_persistentNotesPage.Entries.Count);

      for( int i = 0; i < m_persistentNotesPage.Entries.Count; ++i ) {
        PersistentUtils.WriteInt(writer, m_persistentNotesPage.Entries[i].GetSaveVersion());
        // The GUID lets LoadVersion1 create the right entry type, and the version before it is
        // passed to that entry's Load.
        PersistentUtils.WriteGuid(writer, m_persistentNotesPage.Entries[i].GetTypeID());

        // PreSave runs just before each entry is written, so the entry can prepare its state
        // first.
        m_persistentNotesPage.Entries[i].PreSave();

        m_persistentNotesPage.Entries[i].Save(writer);
      }
    }

    public void SaveJson( StringBuilder writer ) {
      PersistentUtils.WriteJsonString(writer, "Title", m_persistentNotesPage.Title);
      // This comma separates the title from the entries array, which is always written, even when
      // it is empty.
      PersistentUtils.WriteJsonComma(writer);

      PersistentUtils.WriteJsonArrayBegin(writer, "Entries");
      for( int i = 0; i < m_persistentNotesPage.Entries.Count; ++i ) {
        if( i != 0 ) {
          PersistentUtils.WriteJsonComma(writer);
        }

        PersistentUtils.WriteJsonObjectBegin(writer);

        m_persistentNotesPage.Entries[i].PreSave();

        m_persistentNotesPage.Entries[i].SaveJson(writer);

        PersistentUtils.WriteJsonObjectEnd(writer);
      }
      PersistentUtils.WriteJsonArrayEnd(writer);
    }

    public void Load(BinaryReader reader, int version) {
      m_loadVersion = version;
      // Registration comes before the version check, so an unknown version is registered and then
      // throws.
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
      switch( m_loadVersion ) {
        case 1: LoadVersion1(reader); break;
        default: {
            throw new Exception("Invalid version number " + version + " passed into NotesPage.");
          }
      }
    }

    public void LoadJson(JsonTextReader jsonReader) {
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
    }

    #endregion
    #region Serialize / Deserialize

    void LoadVersion1( BinaryReader reader ) {
      m_persistentNotesPage.Title = PersistentUtils.ReadString(reader);

      // Clearing first stops loaded entries from being added after entries already on the page.
      Entries.Clear();
      int numEntries = PersistentUtils.ReadInt(reader);
      for( int i = 0; i < numEntries; ++i ) {
        int saveVersion = PersistentUtils.ReadInt(reader);
        Guid typeId = PersistentUtils.ReadGuid(reader);
        var persistentData = Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(typeId)) as NoteEntry;
        persistentData.Load(reader, saveVersion);
        m_persistentNotesPage.Entries.Add( persistentData );
      }
    }

    #endregion
  }
}
