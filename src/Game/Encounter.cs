/*
 * An encounter: a group of characters placed together (its children, each with its EncounterData)
 * whose levels are scaled to the party as the level scale setting says. It starts when one of them
 * enters combat and ends when all are dead; waves of a wave manager are counted as they come. An
 * encounter may force combat to go on while it is active.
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
    public class Encounter : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        public enum LevelScaleSetting { Default, CritPath, SideContent }

        public static readonly Guid TypeID = new Guid("0c9e3b7d-5a21-4f86-b4e2-d81f6c3a9e50");
        public const int SaveVersion = 1;

        /// <summary>
        /// This holds encounters that have started and not yet ended. Update adds an encounter when
        /// it starts and PostLoad adds it again after a load, while the end of the encounter and
        /// OnyxDisable remove it.
        /// </summary>
        public static List<Encounter> ActiveEncounters = new List<Encounter>();

        public int ExpectedLevel;
        public LevelScaleSetting LevelScalingType;
        public bool ForceCombat;
        public EncounterData[] Characters = new EncounterData[0];

        public OnyxEvent OnEncounterStart = new OnyxEvent();
        public OnyxEvent OnEncounterStartCombat = new OnyxEvent();
        public OnyxEvent OnEncounterEnd = new OnyxEvent();

        private bool m_started;
        private bool m_ended;

        /// <summary>
        /// Members() builds a new list on every call, so this value and DeadCount always reflect
        /// the current children.
        /// </summary>
        public int TotalEncounterCount { get { return Members().Count; } }

        public int DeadCount
        {
            get
            {
                int dead = 0;
                foreach (Health health in Members()) if (health.IsDead) dead++;
                return dead;
            }
        }

        /// <summary>
        /// For example, 5 members with 2 dead leaves 3.
        /// </summary>
        public int RemainingEncounters { get { return TotalEncounterCount - DeadCount; } }

        /// <summary>
        /// Only direct children are searched, and children without a Health component are not
        /// counted.
        /// </summary>
        private List<Health> Members()
        {
            List<Health> members = new List<Health>();
            foreach (Transform child in transform)
            {
                Health health = child.GetComponent<Health>();
                if (health != null) members.Add(health);
            }
            return members;
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Each child that has an AIController is given a reference to this encounter.
            foreach (Transform child in transform)
            {
                AIController ai = child.GetComponent<AIController>();
                if (ai != null) ai.SetParentEncounter(this);
            }
        }

        protected override void OnyxDisable() { ActiveEncounters.Remove(this); base.OnyxDisable(); }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            // After the end, no further checks run until OnNewWave clears the flag.
            if (m_ended) return;
            List<Health> members = Members();
            if (!m_started)
            {
                // The encounter starts when the first member with an AIController is found in
                // combat. Both start events fire in the same frame.
                foreach (Health health in members)
                {
                    AIController ai = health.GetComponent<AIController>();
                    if (ai == null || !ai.IsInCombat) continue;
                    m_started = true;
                    if (!ActiveEncounters.Contains(this)) ActiveEncounters.Add(this);
                    OnEncounterStart.Trigger();
                    OnEncounterStartCombat.Trigger();
                    break;
                }
                // Returning here means the end check runs no earlier than the frame after the
                // start.
                return;
            }
            // The encounter ends when every member is dead or when no members remain. For example,
            // 3 members with 3 dead ends it, but 3 members with 2 dead does not.
            if (members.Count > 0 && DeadCount < members.Count) return;
            m_ended = true;
            // ForceCombat is switched off when the encounter ends.
            ForceCombat = false;
            ActiveEncounters.Remove(this);
            OnEncounterEnd.Trigger();
        }

        /// <summary>A new wave of the encounter arrived: the encounter is under way again.</summary>
        public void OnNewWave()
        {
            // m_started stays true, so the next update goes straight to the end check and counts
            // the members again.
            m_ended = false;
        }

        /// <summary>Combat goes on until every character of the encounter is dead.</summary>
        public void SetMustDieForCombatToEndFlags()
        {
            foreach (Transform child in transform)
            {
                AIController ai = child.GetComponent<AIController>();
                if (ai != null) ai.MustDieForCombatToEnd = true;
            }
        }

        public EncounterData GetDataForCharacter(GameObject character)
        {
            // This returns the first entry whose Character matches, skips null entries, and
            // returns null when nothing matches.
            foreach (EncounterData data in Characters) if (data != null && data.Character == character) return data;
            return null;
        }

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        /// <summary>
        /// The static list is not saved, so an encounter that was running when saved is put back
        /// into it here.
        /// </summary>
        public void PostLoad() { if (m_started && !m_ended && !ActiveEncounters.Contains(this)) ActiveEncounters.Add(this); }
        public bool ShouldSave() { return true; }

        public void Save(BinaryWriter writer)
        {
            // These three values are written in the order Load reads them: started, ended, then
            // ForceCombat.
            PersistentUtils.WriteBool(writer, m_started);
            PersistentUtils.WriteBool(writer, m_ended);
            PersistentUtils.WriteBool(writer, ForceCombat);
        }

        public void SaveJson(StringBuilder writer) { PersistentUtils.WriteJsonBool(writer, "Started", m_started); }

        public void Load(BinaryReader reader, int version)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            m_started = PersistentUtils.ReadBool(reader);
            m_ended = PersistentUtils.ReadBool(reader);
            ForceCombat = PersistentUtils.ReadBool(reader);
        }

        public void LoadJson(JsonTextReader jsonReader) { SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion); }
    }
}
