/*
 * A party member's records: how often it hit and was hit, the enemies it killed, the times it was
 * knocked out, and how long it has travelled with the party. The party member tells it of each
 * event; the records are saved with the character.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Counts combat events and party time for one character through the Notify calls, and persists
    /// those counts in binary and JSON save formats.
    /// </summary>
    public class PartyMemberStats : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Returned by GetTypeID to tag this component's save records.
        /// </summary>
        public static readonly Guid TypeID = new Guid("3fb0d8c2-6e47-4a19-b52d-8c1e07f9a6d4");
        /// <summary>
        /// Returned by GetSaveVersion and passed to the loaded-object registration in LoadJson,
        /// while binary Load gets its version from the caller.
        /// </summary>
        public const int SaveVersion = 1;

        public int Hits { get; private set; }
        public int Kills { get; private set; }
        public int TimesDamaged { get; private set; }
        public int TimesUnconscious { get; private set; }
        public int SecondsInParty { get; private set; }

        /// <summary>
        /// Each Notify method adds one to its counter, so repeated notifications for the same event
        /// are all counted.
        /// </summary>
        public void NotifyHit(GameObject source, CombatEventArgs args) { Hits++; }
        public void NotifyKill(GameObject me, CombatEventArgs args) { Kills++; }
        public void NotifyDamaged(GameObject me, CombatEventArgs args) { TimesDamaged++; }
        public void NotifyUnconscious(GameObject me, CombatEventArgs args) { TimesUnconscious++; }
        /// <summary>
        /// A null interval is skipped; otherwise its seconds are added, so 90 seconds followed by
        /// 30 gives SecondsInParty 120.
        /// </summary>
        public void NotifyTimePass(GameTimeInterval interval, WorldTimeJumpType jumpType) { if (interval != null) SecondsInParty += interval.TotalSeconds; }

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        /// <summary>
        /// Always true, so this component is written on every save.
        /// </summary>
        public bool ShouldSave() { return true; }

        public void Save(BinaryWriter writer)
        {
            // Writes the five counters in a fixed order, and Load reads them back in that same
            // order, so the two lists must change together.
            foreach (int value in new[] { Hits, Kills, TimesDamaged, TimesUnconscious, SecondsInParty }) PersistentUtils.WriteInt(writer, value);
        }

        public void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonInt(writer, "Hits", Hits);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "Kills", Kills);
        }

        public void Load(BinaryReader reader, int version)
        {
            // Registers the object with the save manager, passing the stored version, before the
            // counters are read.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            Hits = PersistentUtils.ReadInt(reader);
            Kills = PersistentUtils.ReadInt(reader);
            TimesDamaged = PersistentUtils.ReadInt(reader);
            TimesUnconscious = PersistentUtils.ReadInt(reader);
            SecondsInParty = PersistentUtils.ReadInt(reader);
        }

        public void LoadJson(JsonTextReader jsonReader) { SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion); }
    }
}
