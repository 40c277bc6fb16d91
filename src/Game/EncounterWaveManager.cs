/*
 * Runs a fixed, ordered list of encounters one after another as waves, and tracks progress with a
 * single index that is saved and restored. The index starts at -1. StartNextWave advances it,
 * either on the first update when spawning on start is enabled or when an encounter ends and
 * chaining is enabled. Encounter callbacks are subscribed while the component is enabled, removed
 * when it is disabled, and each is relayed to an optional ScriptEvent on the same object. Once the
 * index passes the last encounter, the manager is still started but no longer active, and it
 * reports the wave end.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The attribute lists the five script events this component can fire through its ScriptEvent;
    /// each is raised from one of the handlers or from StartNextWave below.
    /// </summary>
    [Serializable]
    [ScriptEventType(ScriptEvent.ScriptEvents.OnEncounterStart,
                     ScriptEvent.ScriptEvents.OnEncounterEnd,
                     ScriptEvent.ScriptEvents.OnEncounterStartCombat,
                     ScriptEvent.ScriptEvents.OnEncounterWaveStart,
                     ScriptEvent.ScriptEvents.OnEncounterWaveEnd)]
    //Started and Active are not the same thing.  Enteried at 0 at the beginning are started.
    public class EncounterWaveManager : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Identifies this type in save data; GetTypeID is virtual, so derived classes can return
        /// their own ID.
        /// </summary>
        public static readonly Guid TypeID = new Guid("8f4a4a80-c772-4656-b1f3-e16d2e8a4c30");
        public virtual Guid GetTypeID() { return TypeID; }

        /// <summary>
        /// Load accepts only this exact version number; any other value throws.
        /// </summary>
        public const int SaveVersion = 1;
        public virtual int GetSaveVersion() { return SaveVersion; }

        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Holds the state that survives save and load; Save and Load write and read the index by
        /// hand, since the field itself is marked NonSerialized.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// -1 means no encounter has been started yet; Clear and LoadVersion1 reset the index
            /// to this value before anything else.
            /// </summary>
            [NonSerialized]
            public int ActiveEncounterIndex = -1;

            public PersistentData()
            {
            }

            public void Clear()
            {
                ActiveEncounterIndex = -1;
            }
        }

        [HideInInspector]
        private PersistentData m_persistentEncounterWaveManager = new PersistentData();

        /// <summary>
        /// Encounters in the order they are run; ActiveEncounterIndex points into this list.
        /// </summary>
        [SerializeField]
        private List<Encounter> m_encounterList = new List<Encounter>();

        /// <summary>
        /// Null before the first wave and after the last: with three encounters, indexes 0 to 2
        /// return an entry and index 3 returns null.
        /// </summary>
        public Encounter ActiveEncounter
        {
            get
            {
                if (Active)
                {
                    return m_encounterList[ActiveEncounterIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        public bool Started
        {
            get
            {
                return ActiveEncounterIndex >= 0;
            }
        }

        /// <summary>
        /// Started but not active means every encounter in the list has been passed.
        /// </summary>
        public bool Active
        {
            get
            {
                return Started && ActiveEncounterIndex < m_encounterList.Count;
            }
        }

        public bool InCombat
        {
            get;
            private set;
        }

        /// <summary>
        /// Looked up in OnyxStart and may stay null, so every use below is null-checked.
        /// </summary>
        private ScriptEvent m_ScriptEvent;

        /// <summary>
        /// When true, the first update of an unstarted manager moves it to encounter 0.
        /// </summary>
        [SerializeField]
        private bool m_spawnOnStart = true;

        /// <summary>
        /// When true, each encounter end advances to the next encounter.
        /// </summary>
        [SerializeField]
        private bool m_startNextWaveOnEncounterEnd = true;

        protected int ActiveEncounterIndex
        {
            get
            {
                return m_persistentEncounterWaveManager.ActiveEncounterIndex;
            }
            set
            {
                m_persistentEncounterWaveManager.ActiveEncounterIndex = value;
            }
        }

        public virtual void PreSave()
        {
            //nothing
        }

        public virtual void PostLoad()
        {
            //nothing
        }

        public virtual Boolean ShouldSave()
        {
            return true;
        }

        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentEncounterWaveManager.ActiveEncounterIndex);
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonInt(writer, "ActiveEncounterIndex", m_persistentEncounterWaveManager.ActiveEncounterIndex);
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Registration happens before the version check, so it still runs for a version that
            // then throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into EncounterWaveManager.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        /// <summary>
        /// Reads back the single int that Save wrote.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentEncounterWaveManager.Clear();
            m_persistentEncounterWaveManager.ActiveEncounterIndex = PersistentUtils.ReadInt(reader);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_ScriptEvent = GetComponent<ScriptEvent>();
        }

        /// <summary>
        /// OnyxDisable removes these same three handlers from the same list.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            //subscribe to encounter events
            foreach (Encounter encounter in m_encounterList)
            {
                encounter.OnEncounterStart.Subscribe(OnEncounterStart);
                encounter.OnEncounterStartCombat.Subscribe(OnEncounterStartCombat);
                encounter.OnEncounterEnd.Subscribe(OnEncounterEnd);
            }
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            //Unsubscribe
            foreach (Encounter encounter in m_encounterList)
            {
                OnyxEventUtility.UnsubscribeSafe(encounter.OnEncounterStart, OnEncounterStart);
                OnyxEventUtility.UnsubscribeSafe(encounter.OnEncounterStartCombat, OnEncounterStartCombat);
                OnyxEventUtility.UnsubscribeSafe(encounter.OnEncounterEnd, OnEncounterEnd);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            //startup
            if (!Started && m_spawnOnStart)
            {
                // The index goes from -1 to 0 here; after that Started is true and this branch
                // does not run again unless the index is set back below 0.
                StartNextWave();
            }
        }

        private void OnEncounterStartCombat()
        {
            if (m_ScriptEvent != null) m_ScriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnEncounterStartCombat);

            // Only the first combat start flags all encounters; later calls still run the script
            // but change nothing.
            if (!InCombat)
            {
                InCombat = true;
                foreach (Encounter encounter in m_encounterList)
                {
                    encounter.SetMustDieForCombatToEndFlags();
                    encounter.ForceCombat = true;	//without this the player can run away and you'll get spammed with OnEncounterCombat multiple times
                }
            }
        }

        private void OnEncounterStart()
        {
            if (m_ScriptEvent != null) m_ScriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnEncounterStart);
        }

        private void OnEncounterEnd()
        {
            if (m_ScriptEvent != null) m_ScriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnEncounterEnd);

            //go to the next wave
            if (m_startNextWaveOnEncounterEnd)
            {
                // Advancing from the last encounter makes Active false, so StartNextWave fires
                // OnEncounterWaveEnd instead of starting a wave.
                StartNextWave();
            }
        }

        public void StartNextWave()
        {
            // The index is raised first and checked afterwards; each call past the end raises it
            // again and fires the wave-end script again.
            ActiveEncounterIndex++;

            if (Active)
            {
                ActiveEncounter.OnNewWave();
                // The wave-start script fires only for the first encounter, not for later ones.
                if (ActiveEncounterIndex == 0 && m_ScriptEvent != null)
                {
                    m_ScriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnEncounterWaveStart);
                }
            }
            else
            {
                if (m_ScriptEvent != null) m_ScriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnEncounterWaveEnd);
            }
        }
    }
}
