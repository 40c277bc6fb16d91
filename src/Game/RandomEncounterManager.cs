/*
 * Tracks the world-map encounter the player is in and the scenario it was entered with, and keeps
 * both across saves. ActivateEncounter records the encounter, then either hands its scripted
 * interaction to the conversation or scripted-interaction UI, or calls LoadEncounterMap.
 * LoadEncounterMap picks a map through GetEncounterMap, stores the scenario and starts a faded
 * level change. On the encounter map, RandomEncounterSpawner reads ActiveEncounter and Scenario
 * back from this singleton, and ForceEncounterToAttack reaches into the loaded local scene to turn
 * the spawned creatures and ship defenders hostile. Both values live in one nested PersistentData
 * object that Save and Load read and write directly.
 */
using UnityEngine;
using System;
using Onyx;
using Game.GameData;
using Game.UI;

namespace Game
{
    [Serializable]
    public class RandomEncounterManager : Onyx.SingletonBehavior<RandomEncounterManager>, IPersistentData, IPersistentDataJson
    {
        #region Save/Load Instance handling

        /// <summary>
        /// Binary Save writes format 1, and Load accepts only this number and throws on any other,
        /// so raising it requires a matching LoadVersion case.
        /// </summary>
        public const int SaveVersion = 1;

        /// <summary>
        /// Fixed identifier returned to the save system through GetTypeID.
        /// </summary>
        public static readonly Guid TypeID = new Guid("ae878d48-f255-47e4-9937-6b49627a01f7");

        /// <summary>
        /// Version passed to the most recent binary Load; it is kept out of serialization and only
        /// selects the LoadVersion routine.
        /// </summary>
        [NonSerialized]
        int m_loadVersion = 0;

        public Guid GetTypeID()
        {
            return TypeID;
        }

        public int GetSaveVersion()
        {
            return SaveVersion;
        }

        //store our engine data in a nested class for easier write/read access
        [Serializable]
        class PersistentData
        {
            /// <summary>
            /// Both fields are NonSerialized, so they reach save files only through the
            /// hand-written Save, SaveJson and Load methods.
            /// </summary>
            [NonSerialized]
            public EncounterScenarioType m_scenario;

            /// <summary>
            /// Starts as WorldMapEncounterGameData.Empty, the same value OnGameStateReset and
            /// LoadVersion1 fall back to, so the idle state has one form.
            /// </summary>
            [NonSerialized]
            public WorldMapEncounterGameData m_activeEncounter = WorldMapEncounterGameData.Empty;
        }

        /// <summary>
        /// Single backing store for the private properties below; Save and LoadVersion1 touch it
        /// directly while the rest of the class goes through the properties.
        /// </summary>
        [HideInInspector]
        PersistentData m_persistentRandomEncounterManager = new PersistentData();

        // active encounter
        WorldMapEncounterGameData m_activeEncounter
        {
            // The field-named properties forward to the persistent store so gameplay code reads
            // like plain field access.
            set { m_persistentRandomEncounterManager.m_activeEncounter = value; }
            get { return m_persistentRandomEncounterManager.m_activeEncounter; }
        }

        EncounterScenarioType m_scenario
        {
            set { m_persistentRandomEncounterManager.m_scenario = value; }
            get { return m_persistentRandomEncounterManager.m_scenario; }
        }

        public void PreSave()
        {
        }

        public void PostLoad()
        {
        }

        public bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes the encounter as its data ID, or the empty GUID when null, followed by the
        /// scenario enum; LoadVersion1 reads them back in exactly this order.
        /// </summary>
        public void Save(System.IO.BinaryWriter writer)
        {
            if (m_persistentRandomEncounterManager.m_activeEncounter != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentRandomEncounterManager.m_activeEncounter.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }

            PersistentUtils.WriteEnum(writer, m_persistentRandomEncounterManager.m_scenario);
        }

        /// <summary>
        /// Mirrors Save as two JSON entries joined by a comma, keyed by the field names.
        /// </summary>
        public void SaveJson(System.Text.StringBuilder writer)
        {
            if (m_persistentRandomEncounterManager.m_activeEncounter != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "m_activeEncounter", m_persistentRandomEncounterManager.m_activeEncounter.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "m_activeEncounter", System.Guid.Empty);
            }

            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "m_scenario", m_persistentRandomEncounterManager.m_scenario);
        }

        /// <summary>
        /// Registers this object with the save manager before decoding, then dispatches on version;
        /// any version other than 1 throws after registration and before anything is read.
        /// </summary>
        public void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 1:
                    {
                        LoadVersion1(reader);
                        break;
                    }
                default:
                    {
                        throw new System.Exception("Invalid version number " + version + " passed into RandomEncounterManager.");
                    }
            }
        }

        /// <summary>
        /// Registers the object as loaded at the current SaveVersion; the JSON reader is not
        /// consumed.
        /// </summary>
        public void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        void LoadVersion1(System.IO.BinaryReader reader)
        {
            // If the lookup gives null or an object that is not an encounter, the cast yields null
            // and the Empty sentinel is stored instead.
            m_persistentRandomEncounterManager.m_activeEncounter = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapEncounterGameData;
            if (m_persistentRandomEncounterManager.m_activeEncounter == null)
            {
                m_persistentRandomEncounterManager.m_activeEncounter = WorldMapEncounterGameData.Empty;
            }
            // Read second because Save writes the scenario after the GUID.
            m_persistentRandomEncounterManager.m_scenario = (EncounterScenarioType)PersistentUtils.ReadEnum(reader, typeof(EncounterScenarioType));
        }

        #endregion

        /// <summary>
        /// Public read access; only this class can change the encounter.
        /// </summary>
        public WorldMapEncounterGameData ActiveEncounter
        {
            get { return m_activeEncounter; }
            private set { m_activeEncounter = value; }
        }

        public EncounterScenarioType Scenario
        {
            get { return m_scenario; }
            private set { m_scenario = value; }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
        }

        /// <summary>
        /// Clears the active encounter on a game-state reset; Scenario keeps its value until
        /// LoadEncounterMap next sets it.
        /// </summary>
        public void OnGameStateReset(GameState.ResetStyle style)
        {
            m_activeEncounter = WorldMapEncounterGameData.Empty;
        }

        /// <summary>
        /// Used when a map is entered without an active encounter: the supplied encounter is
        /// adopted only if none is set, so an encounter already active is not replaced by a map's
        /// default.
        /// </summary>
        public void SetOverrideEncounter(WorldMapEncounterGameData encounter)
        {
            if (DataObject.IsNullOrEmpty(ActiveEncounter))
            {
                ActiveEncounter = encounter;
            }
        }

        /// <summary>
        /// Null or empty encounters are ignored and leave the previous one active. Otherwise the
        /// encounter is stored first, so the conversation or map load that follows can read it
        /// through ActiveEncounter.
        /// </summary>
        public void ActivateEncounter(WorldMapEncounterGameData encounter)
        {
            if (DataObject.IsNullOrEmpty(encounter))
            {
                return;
            }

            ActiveEncounter = encounter;

            if (!ActiveEncounter.ScriptedInteraction.IsEmpty())
            {
                // The scripted path needs a player character to anchor the conversation; without
                // one the encounter stays recorded but nothing starts.
                if (GameState.PlayerCharacter == null)
                {
                    Debug.LogError("Can't fire SI-based world map interaction from World Map scene in editor.");
                    return;
                }

                // Make sure that the active crew member gameObjects are created and being pointed to by the party members.
                ShipCrewManager.Instance.CreateCrewMemberGameObjects();

                // The display mode decides the UI: RegularConversation goes through
                // ConversationManager, and any other mode goes through
                // UIScriptedInteractionManager together with the encounter's music. Either way,
                // other windows are first suspended for the scripted interaction UI.
                FlowChartPlayer.DisplayMode displayMode = ConversationManager.GetConversationDisplayMode(ActiveEncounter.ScriptedInteraction.ID);
                UIWindowManager.Instance.SuspendFor(UIScriptedInteractionManager.Instance);
                if (displayMode == FlowChartPlayer.DisplayMode.RegularConversation)
                {
                    ConversationManager.Instance.StartConversation(ActiveEncounter.ScriptedInteraction.ID, GameState.PlayerCharacter.gameObject, false);
                }
                else
                {
                    UIScriptedInteractionManager.StartScriptedInteraction(ActiveEncounter.ScriptedInteraction.ID, ActiveEncounter.ScriptedMusicForSI, displayMode, 0);
                }
            }
            else
            {
                // Encounters without a scripted interaction go straight to their map in the
                // Standard scenario.
                LoadEncounterMap(EncounterScenarioType.Standard);
            }
        }

        /// <summary>
        /// Scenario is stored only when a map was found, so a failed lookup leaves the previous
        /// value. The player's start point is set to the RandomEncounter location before the faded
        /// level change.
        /// </summary>
        public void LoadEncounterMap(EncounterScenarioType scenario)
        {
            MapGameData encounterMap = GetEncounterMap();
            if (DataObject.IsNullOrEmpty(encounterMap))
            {
                Debug.LogError("Attempting to load invalid scene for encounter " + ActiveEncounter.DebugName);
            }
            else
            {
                Player player = GameState.PlayerCharacter;
                if (player != null)
                {
                    player.SetStartPoint(StartPoint.PointLocation.RandomEncounter, null);
                }

                Scenario = scenario;
                GameState.ChangeLevelAfterFade(encounterMap, AudioFadeMode.MusicAndFx);
            }
        }

        /// <summary>
        /// An OverrideMap wins. Otherwise a map is drawn at random from the biome's Maps, so
        /// repeated calls for the same encounter can return different maps. A missing biome is
        /// logged and returns null.
        /// </summary>
        public MapGameData GetEncounterMap()
        {
            if (!DataObject.IsNullOrEmpty(ActiveEncounter.OverrideMap))
            {
                return ActiveEncounter.OverrideMap;
            }

            EncounterBiomeGameData biome = ActiveEncounter.Biome;
            if (DataObject.IsNullOrEmpty(biome))
            {
                Debug.LogError("Invalid biome data for encounter " + ActiveEncounter.DebugName);
                return null;
            }

            return OEIRandom.Element(biome.Maps);
        }

        /// <summary>
        /// Returns the encounter's ShipSpawn, or null when no encounter is active or it has no
        /// ship.
        /// </summary>
        public ShipGameData GetEncounterShip()
        {
            if (DataObject.IsNullOrEmpty(ActiveEncounter) || DataObject.IsNullOrEmpty(ActiveEncounter.ShipSpawn))
            {
                return null;
            }
            return ActiveEncounter.ShipSpawn;
        }

        /// <summary>
        /// Searches only the LocalScene root container: the first RandomEncounterSpawner found is
        /// told to attack, and every ShipDefenderSpawner beneath the root enters combat. Nothing
        /// happens when no local scene root exists.
        /// </summary>
        public void ForceEncounterToAttack()
        {
            RootObjectContainer loadedLocalSceneRoot = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
            if (loadedLocalSceneRoot != null)
            {
                RandomEncounterSpawner encounterSpawner = loadedLocalSceneRoot.GetComponentInChildren<RandomEncounterSpawner>();
                if (encounterSpawner)
                {
                    encounterSpawner.ForceAttack();
                }

                ShipDefenderSpawner[] defenderSpawners = loadedLocalSceneRoot.GetComponentsInChildren<ShipDefenderSpawner>();
                if (defenderSpawners != null)
                {
                    for (int i = 0; i < defenderSpawners.Length; ++i)
                    {
                        defenderSpawners[i].EnterCombat();
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the encounter has a scripted interaction and a non-negative
        /// EncounterConversationStartID; the conversation then begins at that start ID, anchored on
        /// the player character.
        /// </summary>
        public void StartEncounterConversation()
        {
            if (DataObject.IsNullOrEmpty(ActiveEncounter) || ActiveEncounter.ScriptedInteraction.IsEmpty())
            {
                return;
            }

            if (ActiveEncounter.EncounterConversationStartID >= 0)
            {
                ConversationManager.Instance.StartConversation(ActiveEncounter.ScriptedInteraction.ID, ActiveEncounter.EncounterConversationStartID, GameState.PlayerCharacter.gameObject);
            }
        }
    }
}
