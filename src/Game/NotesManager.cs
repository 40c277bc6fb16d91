/*
 * Holds the game's list of note entries in one singleton object and saves and loads it for the
 * save system. The binary form is a count followed by one record per note: save version, type
 * GUID, then the note's own data. Load reads records back in that order, creating each note from
 * its GUID. The JSON form writes an array of note objects. CreateNewNote and DeleteNote change the
 * same list that Save writes.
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
  public class NotesManager : SingletonBehavior<NotesManager>, IPersistentData, IPersistentDataJson {
    public static readonly Guid TypeID = new Guid("de3a16b2-4ae4-43af-9d15-d422e6fd57c4");

    public const int SaveVersion = 2;

    [NonSerialized]
    int m_loadVersion;

    [HideInInspector]
    PersistentData m_persistentNotesManager = new PersistentData();
    #region IPersistentData

    [Serializable]
    class PersistentData {
      /// <summary>
      /// Marked NonSerialized, so engine serialization skips the list; it is stored only through
      /// Save and SaveJson.
      /// </summary>
      [NonSerialized] public List<NoteEntry> Notes = new List<NoteEntry>();
    }

    public Guid GetTypeID() {
      return TypeID;
    }

    public int GetSaveVersion() {
      return SaveVersion;
    }

    public List<NoteEntry> Notes {
        get { return m_persistentNotesManager.Notes; }
        // Replaces the list reference; later saves write whatever list was assigned.
        set { m_persistentNotesManager.Notes = value; }
    }

    public void PreSave() {
    }

    public void PostLoad() {
    }

    public bool ShouldSave() {
      return true;
    }

    public void Save(BinaryWriter writer) {
      // The count comes first so a loader knows how many records follow.
      PersistentUtils.WriteInt(writer, m_persistentNotesManager.Notes.Count);

      for( int i = 0; i < m_persistentNotesManager.Notes.Count; ++i ) {
        // The version and GUID go before the note's data, which lets the loader pick the type and
        // the loader version before it reads that data.
        PersistentUtils.WriteInt(writer, m_persistentNotesManager.Notes[i].GetSaveVersion());
        PersistentUtils.WriteGuid(writer, m_persistentNotesManager.Notes[i].GetTypeID());

        m_persistentNotesManager.Notes[i].PreSave();

        m_persistentNotesManager.Notes[i].Save(writer);
      }
    }

    public void SaveJson( StringBuilder writer ) {
      PersistentUtils.WriteJsonArrayBegin(writer, "Notes");
      for( int i = 0; i < m_persistentNotesManager.Notes.Count; ++i ) {
        // Commas go only between objects, so three notes give two commas and an empty list gives
        // an empty array.
        if( i != 0 ) {
          PersistentUtils.WriteJsonComma(writer);
        }

        PersistentUtils.WriteJsonObjectBegin(writer);

        m_persistentNotesManager.Notes[i].PreSave();

        m_persistentNotesManager.Notes[i].SaveJson(writer);

        PersistentUtils.WriteJsonObjectEnd(writer);
      }
      PersistentUtils.WriteJsonArrayEnd(writer);
    }

    public void Load(BinaryReader reader, int version) {
      m_loadVersion = version;
      // Registration happens before the version check, so an unknown version is registered and
      // then throws.
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
      switch( m_loadVersion ) {
        // Version 2 is the current format of note records; version 1 is read as page records.
        case SaveVersion: LoadVersion2(reader); break;
        case 1: LoadVersion1(reader); break;
        default: {
            throw new Exception("Invalid version number " + version + " passed into NotesManager.");
          }
      }
    }

    public void LoadJson(JsonTextReader jsonReader) {
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
    }

    #endregion
    #region Serialize / Deserialize

    void LoadVersion2(BinaryReader reader) {
      // Clearing first stops loaded notes from being added after notes already in the list.
      Notes.Clear();
      int numNotes = PersistentUtils.ReadInt(reader);
      for( int i = 0; i < numNotes; ++i ) {
        int saveVersion = PersistentUtils.ReadInt(reader);
        Guid typeId = PersistentUtils.ReadGuid(reader);
        var persistentData = Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(typeId)) as NoteEntry;
        persistentData.Load(reader, saveVersion);
        m_persistentNotesManager.Notes.Add(persistentData);
      }
    }

    void LoadVersion1(BinaryReader reader) {
      Notes.Clear();
      int numPages = PersistentUtils.ReadInt(reader);
      for (int i = 0; i < numPages; ++i) {
        int saveVersion = PersistentUtils.ReadInt(reader);
        Guid typeId = PersistentUtils.ReadGuid(reader);
        // Version 1 records are read as pages so that the reader moves past them, but they are not
        // added to Notes.
        var pagePersist = Activator.CreateInstance( SaveLoadManager.GetObjectTypeForIPersistentGuid(typeId) ) as NotesPage;
        pagePersist.Load(reader, saveVersion);
      }

    }

    #endregion   
    public NoteEntry CreateNewNote()
    {
        NoteEntry entry = new NoteEntry();
        entry.TimestampNow();
        // A new note's text starts with its own timestamp and a newline, so typing goes on the
        // line after it.
        entry.Text = UIJournalNoteContentText.GetTimestampString(entry.Timestamp) + "\n";

        Notes.Add(entry);

        return entry;
    }

    public void DeleteNote(NoteEntry note)
    {
        // List.Remove takes out only the first matching entry and does nothing if the note is not
        // present.
        Notes.Remove(note);
    }
  }
}
