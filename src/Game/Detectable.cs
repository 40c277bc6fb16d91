/*
 * Something hidden that the party can find: a trap, a hidden stash or passage. Party members with
 * enough perception, close enough and in sight, detect it (CharacterStats does the search); its
 * difficulty shortens their detection range. Once detected it stays detected: it is saved, and
 * the hidden object (and the trap on it) shows its icon. It stays in ActiveDetectables, which the
 * search walks by index while detecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Detectable : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        public static readonly Guid TypeID = new Guid("5d7a2c90-3e14-4f8b-b6a1-c09e4d2f7b58");
        public const int SaveVersion = 1;

        public static List<Detectable> ActiveDetectables = new List<Detectable>();

        /// <summary>How much harder than usual this is to find, in metres of detection range.</summary>
        public int Difficulty;

        public bool IsDetected { get; private set; }
        public Trap Trap { get; private set; }
        public Usable Usable { get; private set; }

        public override void CacheComponents()
        {
            base.CacheComponents();
            Trap = GetComponent<Trap>();
            Usable = GetComponent<Usable>();
        }

        protected override void OnyxEnable() { base.OnyxEnable(); if (!ActiveDetectables.Contains(this)) ActiveDetectables.Add(this); }
        protected override void OnyxDisable() { ActiveDetectables.Remove(this); base.OnyxDisable(); }

        public int GetDifficulty() { return Difficulty; }

        public void Detect(GameObject detector)
        {
            if (IsDetected) return;
            IsDetected = true;
            if (Usable != null) Usable.RefreshIcon();
            if (Trap != null && Trap.OCLOwner != null) Trap.OCLOwner.RefreshIcon();
        }

        #region IPersistentData

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { if (IsDetected) ActiveDetectables.Remove(this); }
        public bool ShouldSave() { return true; }
        public void Save(BinaryWriter writer) { PersistentUtils.WriteBool(writer, IsDetected); }
        public void SaveJson(StringBuilder writer) { PersistentUtils.WriteJsonBool(writer, "IsDetected", IsDetected); }

        public void Load(BinaryReader reader, int version)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            IsDetected = PersistentUtils.ReadBool(reader);
        }

        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
            while (jsonReader.Read() && jsonReader.TokenType != JsonToken.EndObject)
                if (jsonReader.TokenType == JsonToken.PropertyName && (string)jsonReader.Value == "IsDetected") IsDetected = bool.Parse(jsonReader.ReadAsString());
        }

        #endregion
    }
}
