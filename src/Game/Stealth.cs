/*
 * A character's stealth: whether it is sneaking, and how suspicious each watcher around it is.
 * Watchers that see or hear the character add suspicion each frame; suspicion that is not fed
 * decays after a delay at the stealth settings' rate. When a hostile watcher's suspicion reaches
 * the detection level the character is found and leaves stealth mode. Stealth mode can also be
 * forced on or off (by scripts, traps, attacks), which overrides the player's choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Stealth : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        public static readonly Guid TypeID = new Guid("a8e5c3f1-2b7d-4e69-8c41-7d2f0b5e9a13");
        public const int SaveVersion = 1;

        /// <summary>Suspicion at which a hostile watcher has found the character.</summary>
        public const float DetectedSuspicion = 200f;

        public static bool DebuggingStealth;

        private static readonly List<Stealth> s_all = new List<Stealth>();

        private class Suspicion
        {
            public float Value;
            public float SinceFed;
            public Relationship Relationship;
        }

        private readonly Dictionary<GameObject, Suspicion> m_suspicion = new Dictionary<GameObject, Suspicion>();
        private bool m_inStealthMode;
        /// <summary>Stealth forced on by a script, trap or ability; an attack or combat forces it (and the player's choice) off.</summary>
        private bool m_forcedStealth;

        public float HighestSuspicion { get; private set; }

        protected override void OnyxEnable() { base.OnyxEnable(); if (!s_all.Contains(this)) s_all.Add(this); }
        protected override void OnyxDisable() { s_all.Remove(this); base.OnyxDisable(); }

        public static bool IsInStealthMode(GameObject character, bool includeForced = true)
        {
            Stealth stealth = character != null ? character.GetComponent<Stealth>() : null;
            return stealth != null && stealth.IsInStealthMode(includeForced);
        }

        /// <summary>The player's own choice, and with includeForced also stealth that was forced on.</summary>
        public bool IsInStealthMode(bool includeForced = true) { return m_inStealthMode || (includeForced && m_forcedStealth); }

        public static void SetInStealthMode(GameObject character, bool inStealth, bool forced = false)
        {
            if (character == null) return;
            Stealth stealth = character.GetComponent<Stealth>();
            if (stealth == null)
            {
                if (!inStealth) return;
                stealth = character.AddComponent<Stealth>();
            }
            if (forced) stealth.m_forcedStealth = inStealth;
            if (!forced || !inStealth) stealth.m_inStealthMode = inStealth;
            if (!inStealth) stealth.ClearAllSuspicion();
        }

        /// <summary>Turns stealth mode on or off for every character at once.</summary>
        public static void GlobalSetInStealthMode(bool inStealth)
        {
            for (int i = s_all.Count - 1; i >= 0; i--) SetInStealthMode(s_all[i].gameObject, inStealth, true);
        }

        public static bool AnyPartyMemberInStealthMode()
        {
            foreach (PartyMember member in SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers())
                if (member != null && IsInStealthMode(member.gameObject)) return true;
            return false;
        }

        public static bool AllSelectedPartyMembersInStealthMode()
        {
            List<PartyMember> selected = PartyManager.Instance.GetSelectedPartyMembers();
            if (selected == null || selected.Count == 0) return false;
            foreach (PartyMember member in selected)
                if (member == null || !IsInStealthMode(member.gameObject)) return false;
            return true;
        }

        /// <summary>Runs once a frame for all characters: decays suspicion and reveals those who were found.</summary>
        public static void UpdateStaticLogic()
        {
            float dt = Time.deltaTime;
            StealthSettingsComponent settings = SkillManager.StealthSettings;
            for (int i = s_all.Count - 1; i >= 0; i--) s_all[i].UpdateSuspicion(dt, settings);
        }

        private void UpdateSuspicion(float dt, StealthSettingsComponent settings)
        {
            float decayDelay = settings != null ? settings.StealthDecayDelay : 1f;
            float decayRate = settings != null ? settings.StealthDecayRate : 50f;
            float highest = 0f;
            bool found = false;
            List<GameObject> gone = null;
            foreach (KeyValuePair<GameObject, Suspicion> pair in m_suspicion)
            {
                Suspicion s = pair.Value;
                s.SinceFed += dt;
                if (s.SinceFed > decayDelay) s.Value = Mathf.Max(0f, s.Value - decayRate * dt);
                if (s.Value <= 0f || pair.Key == null) { (gone ?? (gone = new List<GameObject>())).Add(pair.Key); continue; }
                highest = Mathf.Max(highest, s.Value);
                if (s.Value >= DetectedSuspicion && s.Relationship == Relationship.Hostile) found = true;
            }
            if (gone != null) foreach (GameObject key in gone) m_suspicion.Remove(key);
            HighestSuspicion = highest;
            if (found && IsInStealthMode()) SetInStealthMode(gameObject, false, true);
        }

        public void AddSuspicion(GameObject watcher, float amount, Relationship relationship, DetectionType detection)
        {
            if (watcher == null) return;
            Suspicion s;
            if (!m_suspicion.TryGetValue(watcher, out s)) m_suspicion[watcher] = s = new Suspicion();
            s.Value = Mathf.Min(s.Value + amount, DetectedSuspicion);
            s.SinceFed = 0f;
            s.Relationship = relationship;
            HighestSuspicion = Mathf.Max(HighestSuspicion, s.Value);
        }

        public float GetSuspicion(GameObject watcher)
        {
            Suspicion s;
            return watcher != null && m_suspicion.TryGetValue(watcher, out s) ? s.Value : 0f;
        }

        public void ClearAllSuspicion()
        {
            m_suspicion.Clear();
            HighestSuspicion = 0f;
        }

        #region IPersistentData

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return true; }
        public void Save(BinaryWriter writer) { PersistentUtils.WriteBool(writer, m_inStealthMode); }
        public void SaveJson(StringBuilder writer) { PersistentUtils.WriteJsonBool(writer, "InStealthMode", m_inStealthMode); }

        public void Load(BinaryReader reader, int version)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            m_inStealthMode = PersistentUtils.ReadBool(reader);
        }

        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
            while (jsonReader.Read() && jsonReader.TokenType != JsonToken.EndObject)
                if (jsonReader.TokenType == JsonToken.PropertyName && (string)jsonReader.Value == "InStealthMode") m_inStealthMode = bool.Parse(jsonReader.ReadAsString());
        }

        #endregion
    }
}
