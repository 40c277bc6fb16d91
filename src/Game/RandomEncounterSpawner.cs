/*
 * Spawns the creatures of the active world-map encounter into an encounter map and remembers them
 * across saves. On Preactivate it takes the encounter and scenario from RandomEncounterManager, or
 * falls back to its own override fields. It then finds the matching RandomEncounter, activates one
 * randomly chosen scenario object of the right type, hides the rest, and places creatures on that
 * scenario's spawn points through SpawnCreatures and SpawnCreature. Spawned non-passive enemies
 * are kept so ForceAttack can turn them on the nearest party member. PreSave turns that live list
 * into GUIDs for saving, and PostLoad turns the GUIDs back into AI controllers, reapplying emerge
 * and combat-end settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.AI;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class RandomEncounterSpawner : Onyx.OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        #region Save/Load Instance handling

        /// <summary>
        /// Version 2 adds the spawned GUID list and the emerge flag after the spawned flag; version
        /// 1 saves hold only the flag and are still readable.
        /// </summary>
        public const int SaveVersion = 2;

        /// <summary>
        /// Identifies this persistent type to the save system through GetTypeID.
        /// </summary>
        public static readonly Guid TypeID = new Guid("029a33e5-6819-42a1-9f38-2a50dbdc21f2");

        /// <summary>
        /// Version of the last binary load; it only selects the LoadVersion routine.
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
            /// Whether we have previously spawned each item.
            /// This is used to ensure that items will not respawn between map sessions.
            /// </summary>
            [NonSerialized]
            public bool m_spawned;

            /// <summary>
            /// Set true in Preactivate, cleared by OnSceneEntered and overwritten by a version 2
            /// load; PostLoad restarts emerging only while it is true.
            /// </summary>
            [NonSerialized]
            public bool m_shouldEmerge;

            /// <summary>
            /// The guids of all the creatures we have spawned.
            /// </summary>
            [NonSerialized]
            public List<Guid> m_spawnedGuids = new List<Guid>();
        }

        /// <summary>
        /// Single backing store for the properties below; Save and the LoadVersion methods access
        /// it directly.
        /// </summary>
        [HideInInspector]
        PersistentData m_persistentRandomEncounterSpawner = new PersistentData();

        // Whether we have spawned entities from the encounter already or not
        bool m_spawned
        {
            // These properties forward to the persistent store so the rest of the class can use
            // field-style names.
            set { m_persistentRandomEncounterSpawner.m_spawned = value; }
            get { return m_persistentRandomEncounterSpawner.m_spawned; }
        }

        List<Guid> m_spawnedGuids
        {
            set { m_persistentRandomEncounterSpawner.m_spawnedGuids = value; }
            get { return m_persistentRandomEncounterSpawner.m_spawnedGuids; }
        }

        bool m_shouldEmerge
        {
            set { m_persistentRandomEncounterSpawner.m_shouldEmerge = value; }
            get { return m_persistentRandomEncounterSpawner.m_shouldEmerge; }
        }

        public bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// The order is the contract with LoadVersion2: spawned flag, GUID count, each GUID, then
        /// the emerge flag. The GUIDs are the ones PreSave collected from the live enemy list.
        /// </summary>
        public void Save(System.IO.BinaryWriter writer)
        {
            // Save m_spawned
            PersistentUtils.WriteBool(writer, m_persistentRandomEncounterSpawner.m_spawned);

            // Save spawned enemies
            PersistentUtils.WriteInt(writer, m_persistentRandomEncounterSpawner.m_spawnedGuids.Count);
            for (int i = 0; i < m_persistentRandomEncounterSpawner.m_spawnedGuids.Count; ++i)
            {
                PersistentUtils.WriteGuid(writer, m_persistentRandomEncounterSpawner.m_spawnedGuids[i]);
            }

            PersistentUtils.WriteBool(writer, m_persistentRandomEncounterSpawner.m_shouldEmerge);
        }

        /// <summary>
        /// JSON form of the same three values, with a comma written before each entry after the
        /// first.
        /// </summary>
        public void SaveJson(System.Text.StringBuilder writer)
        {
            // Save m_spawned
            PersistentUtils.WriteJsonBool(writer, "m_spawned", m_persistentRandomEncounterSpawner.m_spawned);

            // Save spawned enemies
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_spawnedGuids");
            {
                for (int i = 0; i < m_persistentRandomEncounterSpawner.m_spawnedGuids.Count; ++i)
                {
                    // A comma goes before every item but the first, so N GUIDs get N-1 separators.
                    if (i != 0)
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonArrayValue(writer, m_persistentRandomEncounterSpawner.m_spawnedGuids[i].ToString());
                }
            }
            PersistentUtils.WriteJsonArrayEnd(writer);

            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "m_shouldEmerge", m_persistentRandomEncounterSpawner.m_shouldEmerge);
        }

        /// <summary>
        /// Registers before decoding, then dispatches on version; versions 1 and 2 are readable,
        /// and anything else throws.
        /// </summary>
        public void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 2:
                    {
                        LoadVersion2(reader);
                        break;
                    }
                case 1:
                    {
                        LoadVersion1(reader);
                        break;
                    }
                default:
                    {
                        throw new Exception("Invalid version number " + version + " passed into RandomEncounterSpawner.");
                    }
            }
        }

        /// <summary>
        /// Registers as loaded with version 1 and reads nothing from the JSON reader.
        /// </summary>
        public void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Clears the current list before appending, so loading into a reused instance does not mix
        /// old and saved GUIDs; the fields are read in Save's order.
        /// </summary>
        void LoadVersion2(System.IO.BinaryReader reader)
        {
            m_persistentRandomEncounterSpawner.m_spawned = PersistentUtils.ReadBool(reader);

            m_spawnedGuids.Clear();
            int guidArraySize = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < guidArraySize; ++i)
            {
                m_persistentRandomEncounterSpawner.m_spawnedGuids.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentRandomEncounterSpawner.m_shouldEmerge = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Version 1 carries only the spawned flag, so the GUID list and emerge flag keep their
        /// in-memory values.
        /// </summary>
        void LoadVersion1(System.IO.BinaryReader reader)
        {
            m_persistentRandomEncounterSpawner.m_spawned = PersistentUtils.ReadBool(reader);
        }

        #endregion

        /// <summary>
        /// Override the static data that defines the spawns of creatures and objects.
        /// Only used if no random encounter is preset.
        /// </summary>
        [Tooltip("The Random Encounter Spawner will use this encounter to spawn enemies if there is not an active random encounter")]
        public WorldMapEncounterGameDataReference OverrideEncounter;

        /// <summary>
        /// Override the starting placement.
        /// Only used if no random encounter is preset.
        /// </summary>
        [Tooltip("The Random Encounter Spawner will use this type if there is not an active random encounter")]
        public EncounterScenarioType OverrideStartingPosition;

        /// <summary>
        /// How the encounter was spawned.
        /// </summary>
        EncounterScenarioType m_scenarioType;

        /// <summary>
        /// List of enemies that were spawned at encounter start.
        /// </summary>
        private List<AIController> m_spawnedEnemies = new List<AIController>();

        /// <summary>
        /// Preactivate
        /// </summary>
        protected override void Preactivate()
        {
            base.Preactivate();

            // Subscribed here and removed in OnyxDestroy; the handler clears the emerge flag when
            // a scene is entered.
            GameState.OnSceneEntered += OnSceneEntered;

            // Creatures are assumed to emerge until a scene-entered event says otherwise.
            m_shouldEmerge = true;

            // Scenario chosen by whoever loaded this map; for example, it is Standard when
            // ActivateEncounter went straight to the map.
            m_scenarioType = RandomEncounterManager.Instance.Scenario;

            // Load current encounter
            WorldMapEncounterGameData encounterData = RandomEncounterManager.Instance.ActiveEncounter;

            // With no active encounter, such as a map loaded directly, the spawner's own override
            // encounter and starting position are used. The encounter is also pushed into the
            // manager, so later reads of ActiveEncounter in SpawnCreature and PostLoad see the
            // same data. The player start point is then set to this spawner.
            if (DataObject.IsNullOrEmpty(encounterData))
            {
                m_scenarioType = OverrideStartingPosition;
                encounterData = OverrideEncounter.Data;
                RandomEncounterManager.Instance.SetOverrideEncounter(encounterData);

                // Move the party to the start point that we're expecting
                Player player = GameState.PlayerCharacter;
                if (player != null)
                {
                    player.SetStartPoint(StartPoint.PointLocation.RandomEncounter, this);
                }
            }

            // Collects every scenario object whose type matches m_scenarioType.
            List<RandomEncounterScenario> scenarios = new List<RandomEncounterScenario>();

            // Find the random encounter associated with the current encounter
            RandomEncounter randomEncounter = RandomEncounter.FindRandomEncounter(encounterData, gameObject);
            // If no RandomEncounter is found, nothing is spawned and m_spawned stays as it was.
            if (randomEncounter)
            {
                // See if there were any overrides from closer random encounters.
                bool hasNoClosestOverride = DataReference.IsNullOrEmpty(randomEncounter.OverrideEncounter);

                // Spawn each Scenario's objects
                RandomEncounterScenario[] randomEncounterScenarioList = randomEncounter.GetComponentsInChildren<RandomEncounterScenario>(true/* include inactive GameObjects */);
                // Scenarios are gathered including inactive objects, so disabled candidates are
                // still considered; those of another type are disabled.
                foreach (RandomEncounterScenario encounter in randomEncounterScenarioList)
                {
                    // Spawn defined objects
                    if (encounter.ScenarioType == m_scenarioType)
                    {
                        scenarios.Add(encounter);
                    }
                    else
                    {
                        encounter.gameObject.SetActive(false);
                    }
                }

                // One matching scenario is picked at random, activated and spawned into, and the
                // others are disabled. For example, with three matches and Index returning 1, the
                // second is used and the first and third are hidden.
                if (scenarios.Count > 0)
                {
                    int randomScenario = OEIRandom.Index(scenarios.Count);
                    for (int scenarioIndex = 0; scenarioIndex < scenarios.Count; ++scenarioIndex)
                    {
                        RandomEncounterScenario scenario = scenarios[scenarioIndex];
                        if (scenarioIndex == randomScenario)
                        {
                            // hasNoClosestOverride becomes SpawnCreatures' randomize argument:
                            // shuffled, type-matched placement when the found RandomEncounter has
                            // no override encounter, and fixed index pairing when it has one.
                            scenario.gameObject.SetActive(true);

                            // Spawn encounters
                            SpawnCreatures(scenario, encounterData, hasNoClosestOverride);
                        }
                        else
                        {
                            scenario.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    // A missing scenario only produces a warning; m_spawned is still set below, so
                    // this map gets no creatures.
                    UIDebug.LogOnScreenWarning("No random encounter scenario for type " + m_scenarioType, UIDebug.Department.Design, 10.0f);
                }

                // Because SpawnCreatures returns at once when this is true, once it is set, or
                // restored by Load, this spawner places no further creatures.
                m_spawned = true;
            }
        }

        /// <summary>
        /// Removes the handler added in Preactivate.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            GameState.OnSceneEntered -= OnSceneEntered;
        }

        /// <summary>
        /// Two placement modes. With randomize, spawn points are shuffled and each creature takes
        /// the first unreserved point whose type is Any or equal to its own, so the result differs
        /// between runs. Without randomize, creature i goes to spawn point i, regardless of type.
        /// Creatures filtered out by difficulty are skipped in both modes, and unplaced ones only
        /// produce a design warning.
        /// </summary>
        public void SpawnCreatures(RandomEncounterScenario scenario, WorldMapEncounterGameData encounterData, bool randomize)
        {
            // don't respawn after a map switch
            if (m_spawned)
            {
                return;
            }

            if (randomize)
            {
                // The shuffled order decides which matching point each creature reaches first.
                IList<EncounterSpawnPoint> spawns = scenario.EncounterSpawns.CloneShuffle<EncounterSpawnPoint>();
                foreach (WorldMapEncounterSpawn creatureSpawn in encounterData.CreatureSpawns)
                {
                    bool wasSpawned = false;
                    if (!ShouldSpawn(creatureSpawn.AppearsInDifficulty))
                    {
                        continue;
                    }
                    // A creature spawn typed Any is skipped with a warning; Any only acts as a
                    // wildcard on spawn points.
                    if (creatureSpawn.SpawnType == EncounterSpawnType.Any)
                    {
                        UIDebug.LogOnScreenWarning("Ignoring spawn tagged with type ANY for encounter " + encounterData, UIDebug.Department.Design, 10.0f);
                        continue;
                    }

                    for (int spawnIndex = 0; spawnIndex < spawns.Count; ++spawnIndex)
                    {
                        EncounterSpawnPoint spawnPoint = spawns[spawnIndex];
                        // Points taken by an earlier creature are passed over; SpawnCreature marks
                        // them Reserved.
                        if (spawnPoint.Reserved)
                        {
                            continue;
                        }

                        // The first matching point ends the search whether or not SpawnCreature
                        // succeeds, so a failed load does not try another point.
                        if (spawnPoint.SpawnType == EncounterSpawnType.Any || creatureSpawn.SpawnType == spawnPoint.SpawnType)
                        {
                            wasSpawned = SpawnCreature(creatureSpawn, spawnPoint);
                            break;
                        }
                    }

                    if (!wasSpawned)
                    {
                        UIDebug.LogOnScreenWarning("Could not find a spawn point for " + creatureSpawn.SpawnType, UIDebug.Department.Design, 10.0f);
                    }
                }
            }
            else
            {
                for (int i = 0; i < encounterData.CreatureSpawns.Length; ++i)
                {
                    WorldMapEncounterSpawn creatureSpawn = encounterData.CreatureSpawns[i];

                    // Skip spawns that don't appear in this difficulty
                    if (!ShouldSpawn(creatureSpawn.AppearsInDifficulty))
                    {
                        continue;
                    }

                    bool wasSpawned = false;

                    // Index i counts every creature spawn, including ones skipped for difficulty,
                    // so a skipped creature leaves its point empty. Creatures beyond the number of
                    // points are not placed: with five spawns and three points, the last two are
                    // warned about.
                    if (i < scenario.EncounterSpawns.Length)
                    {
                        wasSpawned = SpawnCreature(creatureSpawn, scenario.EncounterSpawns[i]);
                    }

                    if (!wasSpawned)
                    {
                        UIDebug.LogOnScreenWarning("Could not find a spawn creature for " + encounterData.DebugName, UIDebug.Department.Design, 10.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the creature was placed or deliberately suppressed, and false only
        /// when the prefab fails to load.
        /// </summary>
        private bool SpawnCreature(WorldMapEncounterSpawn creatureSpawn, EncounterSpawnPoint spawnPoint)
        {
            string spawnPrefab = creatureSpawn.SpawnPrefab;

            // only use alternate actor in duel
            if (ShipDuelManager.IsInCombatEncounter() && creatureSpawn.CrewKilled > 0)
            {
                // During a ship duel, the opponent's crew losses are compared with the spawn's
                // CrewKilled threshold. actualCrewKilled is the starting crew minus (layout size
                // minus injured crew). For example, starting crew 10, layout 8 and 2 injured give
                // 10 - 6 = 4, which meets a threshold of 4.
                ShipState opponent = ShipDuelManager.Instance.GetShipState(ShipDuelParticipant.Opponent);
                int injuredCrewCount = opponent.Configuration.CrewLayout.Count - opponent.CurrentInjuredCrewCount;
                int totalCrewCount = ShipDuelManager.Instance.GetShipState(ShipDuelParticipant.Opponent).Configuration.ShipData.GetStartingCrewCount();
                int actualCrewKilled = totalCrewCount - injuredCrewCount;
                if (actualCrewKilled >= creatureSpawn.CrewKilled)
                {
                    // Past the threshold, the alternate prefab is used. If there is none, the
                    // spawn is dropped while still reporting success, and the spawn point stays
                    // unreserved.
                    if (!String.IsNullOrEmpty(creatureSpawn.AlternateSpawnPrefab))
                    {
                        // Use alternate actor
                        spawnPrefab = creatureSpawn.AlternateSpawnPrefab;
                    }
                    else
                    {
                        // Suppress spawns if no alternate actor is defined
                        return true;
                    }
                }
            }

            // Load prefab
            GameObject creatureInstance = ResourceManager.LoadAsset(spawnPrefab, AssetBundleHint.Characters, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;

            // A failed load returns false and leaves the spawn point unreserved.
            if (creatureInstance == null)
            {
                Debug.Log("Unable to load creature \"" + creatureSpawn.SpawnPrefab + "\" for random encounter");
                return false;
            }

            // The instance takes the spawn point's rotation and position.
            creatureInstance.transform.rotation = spawnPoint.SpawnPoint.transform.rotation;
            creatureInstance.transform.position = spawnPoint.SpawnPoint.transform.position;

            // Push scripted behavior
            AIController aiController = creatureInstance.GetComponent<AIController>();
            // Objects without an AIController are placed and reserve the point, but get no
            // behavior and are not tracked as enemies.
            if (aiController != null)
            {
                // An EmergeIndex above zero makes the creature emerge immediately; otherwise it is
                // scripted to use the spawn point object as its starting behavior.
                if (creatureSpawn.EmergeIndex > 0)
                {
                    EmergeController emergeController = ResourceManager.GetOrAddComponent<EmergeController>(creatureInstance);

                    emergeController.EmergeIndex = creatureSpawn.EmergeIndex;
                    emergeController.EmergeStart(true /* emerge immediately */);
                }
                else
                {
                    aiController.ScriptedBehavior = ScriptedBehaviorType.UseScriptedObject;
                    aiController.ScriptedUseObject = spawnPoint.SpawnPoint.gameObject;
                    aiController.ReInitializeDefaultBehavior();
                }

                // The creature must die for combat to end when the active encounter requires it;
                // PostLoad reapplies this after a load.
                if (RandomEncounterManager.Instance.ActiveEncounter.CombatEndsWhenAllAreDead)
                {
                    aiController.MustDieForCombatToEnd = true;
                }

                // Only non-Passive spawns join m_spawnedEnemies, so ForceAttack and the saved
                // GUIDs cover just those.
                if (creatureSpawn.SpawnType != EncounterSpawnType.Passive)
                {
                    m_spawnedEnemies.Add(aiController);
                }
            }

            // Reserving the point keeps the randomized search from giving it to the next creature.
            spawnPoint.Reserved = true;

            return true;
        }

        /// <summary>
        /// Uses the map currently loaded in GameState.
        /// </summary>
        public static bool ShouldSpawn(SpawnDifficultySettings flags)
        {
            return ShouldSpawn(GameState.Instance.CurrentMap, flags);
        }
        
        /// <summary>
        /// StoryTime difficulty borrows the map's StoryTimeSpawnSetting, which defaults to Normal
        /// when no map is given; the matching flag bit then decides. For example, StoryTime on a
        /// map set to Easy spawns only creatures flagged Easy. A difficulty outside the four listed
        /// returns false.
        /// </summary>
        public static bool ShouldSpawn(MapGameData map, SpawnDifficultySettings flags)
        {
            // Get map story time setting
            GameDifficulty mapStoryTimeSetting = GameDifficulty.Normal;
            if (map != null)
            {
                mapStoryTimeSetting = map.StoryTimeSpawnSetting;
            }
            else
            {
                Debug.LogWarning("map was null or empty in encounter spawning.");
            }

            // Get the true difficulty setting
            GameDifficulty diff = GameState.Instance.Difficulty;
            if (diff == GameDifficulty.StoryTime)
            {
                diff = mapStoryTimeSetting;
            }


            // See if this creature should be spawned given the difficulty settings
            switch (diff)
            {
                case GameDifficulty.Easy:
                    return (flags & SpawnDifficultySettings.Easy) != 0;

                case GameDifficulty.Normal:
                    return (flags & SpawnDifficultySettings.Normal) != 0;

                case GameDifficulty.Hard:
                    return (flags & SpawnDifficultySettings.Hard) != 0;

                case GameDifficulty.PathOfTheDamned:
                    return (flags & SpawnDifficultySettings.PathOfTheDamned) != 0;
            }

            return false;
        }

        /// <summary>
        /// Each tracked enemy gets a forced attack on the nearest primary party member, wrapped in
        /// a preparing-to-act behavior pushed onto its behavior stack.
        /// </summary>
        public void ForceAttack()
        {
            for (int i = 0; i < m_spawnedEnemies.Count; ++i)
            {
                AIController attackingAI = m_spawnedEnemies[i];
                PartyMember closestMember = PartyManager.Instance.GetClosestPrimaryMember(attackingAI.transform.position);

                AttackAction attackAction = AIBehaviorManager.AllocateAttackAction(attackingAI.gameObject, closestMember.gameObject, false);
                AIBehavior preparingToActAttackBehaviorWithForcedAction = AIBehaviorManager.AllocatePreparingToActBehaviorWithForcedAction(attackingAI, attackAction, false, true);
                attackingAI.BehaviorStack.PushBehavior(preparingToActAttackBehaviorWithForcedAction, true);
            }
        }

        /// <summary>
        /// Clears the emerge flag on scene entry, so a PostLoad that follows does not restart
        /// emerging.
        /// </summary>
        void OnSceneEntered(string sceneName)
        {
            m_shouldEmerge = false;
        }

        /// <summary>
        /// Rebuilds the GUID list from the live enemy list, skipping null or destroyed entries, so
        /// Save writes only creatures that still exist.
        /// </summary>
        public void PreSave()
        {
            m_spawnedGuids.Clear();
            for (int i = 0; i < m_spawnedEnemies.Count; ++i)
            {
                if (m_spawnedEnemies[i] != null)
                {
                    m_spawnedGuids.Add(InstanceID.GetObjectID(m_spawnedEnemies[i].gameObject));
                }
            }
        }

        /// <summary>
        /// Resolves each saved GUID back to an object and appends its AIController to the enemy
        /// list; GUIDs that no longer lead to an AI are dropped.
        /// </summary>
        public void PostLoad()
        {
            for (int i = 0; i < m_spawnedGuids.Count; ++i)
            {
                GameObject spawnedCreature = InstanceID.GetObjectByID(m_spawnedGuids[i]);
                AIController spawnedAi = ComponentUtils.GetComponent<AIController>(spawnedCreature);
                if (spawnedAi != null)
                {
                    m_spawnedEnemies.Add(spawnedAi);

                    // Make sure that the emerge controller has a chance to run so it appears dug into the ground.
                    EmergeController emergeController = ComponentUtils.GetComponent<EmergeController>(spawnedCreature);
                    // Emerging restarts only while m_shouldEmerge is still true and the creature
                    // has a positive EmergeIndex.
                    if (m_shouldEmerge && emergeController != null && emergeController.EmergeIndex > 0)
                    {
                        emergeController.EmergeStart(true /* emerge immediately */);
                    }

                    if (RandomEncounterManager.Instance.ActiveEncounter.CombatEndsWhenAllAreDead)
                    {
                        spawnedAi.MustDieForCombatToEnd = true;
                    }
                }
            }
        }
    }
}
