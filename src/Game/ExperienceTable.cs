/*
 * The experience rewards of the game, as the experience table data sets them: exploring maps,
 * discovering map markers, quests, and disarming traps or picking locks (whose reward grows with
 * their difficulty). The table is one object in the game's global objects.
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
    public class ExperienceTable : SingletonBehavior<ExperienceTable>, IPersistentData, IPersistentDataJson
    {
        public static readonly Guid TypeID = new Guid("93a7c5e1-2d4f-4b60-8e19-f5c2a0d7b384");
        public const int SaveVersion = 2;

        public static ExperienceTableGameData GameData { get { return ExperienceTableGameData.Instance; } }

        /// <summary>Experience for disarming a trap or picking a lock of the given difficulty.</summary>
        public int GetTrapLockProgress(int difficulty)
        {
            ExperienceTableGameData data = GameData;
            if (DataObject.IsNullOrEmpty(data)) return 0;
            return Mathf.RoundToInt(Mathf.Max(0, difficulty) * data.PickLockExperienceModifier * data.TrapLockXPMultiplier);
        }

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return false; }
        public void Save(BinaryWriter writer) { }
        public void SaveJson(StringBuilder writer) { }
        public void Load(BinaryReader reader, int version) { SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version); }
        public void LoadJson(JsonTextReader jsonReader) { }
    }
}
