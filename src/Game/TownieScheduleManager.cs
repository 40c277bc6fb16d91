/*
 * Keeps the number of active town residents close to the goal count that the current
 * TownieSchedule reports. Update spawns at most one townie per frame, spaced by two random
 * thresholds: one measured from the last spawn and one from the last despawn, and whichever event
 * happened more recently decides which threshold applies. On level unload the world time is
 * recorded for the map being left. On level load the elapsed game hours since then go to
 * AdvanceAISchedules, which either rebuilds the population or adjusts it by the difference.
 * Controllers register through AddSchedule and RemoveSchedule, and only the first schedule passed
 * to SetSchedule is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game
{
    public class TownieScheduleManager
    {
        /// <summary>
        /// When this is null, Update skips spawning and AdvanceAISchedules does nothing.
        /// </summary>
        private TownieSchedule m_schedule;
        /// <summary>
        /// Can hold destroyed and inactive controllers, so GetTownieCount counts only objects
        /// active in the hierarchy, and both level events prune null entries before using the list.
        /// </summary>
        private List<AIController> m_activeTownies = new List<AIController>();
        /// <summary>
        /// Seconds since the last despawn and spawn, compared against the random thresholds that
        /// InitializeDespawnTimer and InitializeSpawnTimer draw.
        /// </summary>
        private float m_timeSinceLastDespawn = 0.0f;
        private float m_timeSinceLastSpawn = 0.0f;
        private float m_timeBetweenDespawnAndSpawn = 0.0f;
        private float m_timeBetweenSpawns = 0.0f;

        /// <summary>
        /// Total world-time seconds at which each map was last unloaded. Entries are overwritten
        /// but never removed, so GetHoursPassed measures from the most recent visit.
        /// </summary>
        private Dictionary<GameData.MapType, int> m_unloadTimes = DictionaryHelper.CreateWithEnumKey<GameData.MapType, int>();
        /// <summary>
        /// Starts true, so the first reset destroys and respawns everything. AdvanceAISchedules
        /// clears it, so a second reset before the next Update only adds or removes the difference.
        /// </summary>
        private bool m_hasUpdatedSinceFullReset = true;

        public TownieSchedule Schedule
        {
            get { return m_schedule; }
        }

        /// <summary>
        /// Draws real thresholds up front so that Update's first comparisons do not run against
        /// zero.
        /// </summary>
        public void Awake()
        {
            InitializeSpawnTimer();
            InitializeDespawnTimer();
        }

        public void Start()
        {
            // These subscriptions are removed in OnDestroy.
            GameState.OnLevelUnload.Subscribe(OnLevelUnload);
            GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
        }

        public void OnDestroy()
        {
            OnyxEventUtility.UnsubscribeSafe(GameState.OnLevelUnload, OnLevelUnload);
            OnyxEventUtility.UnsubscribeSafe(GameState.OnLevelLoaded, OnLevelLoaded);
        }

        public void Update()
        {
            if (m_schedule != null)
            {
                int townieCount = GetTownieCount();
                int goalTownieCount = m_schedule.GetGoalTownieCount();

                m_timeSinceLastDespawn += Time.deltaTime;
                m_timeSinceLastSpawn += Time.deltaTime;

                if (townieCount < goalTownieCount)
                {
                    // Determine whether we should immediately spawn since we haven't met an existing despawned townie
                    if (m_timeSinceLastDespawn < m_timeSinceLastSpawn)
                    {
                        // Example: the last despawn was 2s ago and the last spawn 10s ago, so the
                        // despawn is more recent and a spawn waits until more than
                        // m_timeBetweenDespawnAndSpawn has passed since it. Add resets only the
                        // spawn timer.
                        if (m_timeSinceLastDespawn > m_timeBetweenDespawnAndSpawn)
                        {
                            Add();
                        }
                    }
                    else
                    {
                        if (m_timeSinceLastSpawn > m_timeBetweenSpawns)
                        {
                            Add();
                        }
                    }
                }
            }

            // Set every frame, even with no schedule, which lets the next reset in
            // AdvanceAISchedules be a full rebuild.
            m_hasUpdatedSinceFullReset = true;
        }

        private void OnLevelUnload(GameData.MapGameData nextMap)
        {
            m_activeTownies.RemoveAllNull();

            if (ZoneManager.Instance && WorldTime.Instance)
            {
                // Skipped when either singleton is missing, in which case GetHoursPassed falls
                // back to its default for this map.
                m_unloadTimes[ZoneManager.Instance.GetActiveMap()] = WorldTime.Instance.CurrentTime.TotalSeconds;
            }
        }

        private void OnLevelLoaded(string sceneName)
        {
            m_activeTownies.RemoveAllNull();

            float hoursPassed = GetHoursPassed();

            AdvanceAISchedules(hoursPassed);
        }

        /// <summary>
        /// The first schedule wins; any later one only raises a design warning and is ignored.
        /// </summary>
        public void SetSchedule(TownieSchedule schedule)
        {
            if (m_schedule == null)
            {
                m_schedule = schedule;
            }
            else
            {
                UIDebug.LogOnScreenWarning("There is more than one townie schedule in the current scene!", UIDebug.Department.Design, 10.0f);
            }
        }

        /// <summary>
        /// Clears only when given the schedule currently held, otherwise it logs the same warning.
        /// </summary>
        public void ClearSchedule(TownieSchedule schedule)
        {
            if (m_schedule == schedule)
            {
                m_schedule = null;
            }
            else
            {
                UIDebug.LogOnScreenWarning("There is more than one townie schedule in the current scene!", UIDebug.Department.Design, 10.0f);
            }
        }

        /// <summary>
        /// Always redraws both thresholds. The count is reset only when no townies are active or
        /// the absolute hours passed reach MinHoursPassedRequiredToReset. For example, with a
        /// threshold of 2, three active townies and 0.5 hours passed, nothing is spawned or
        /// destroyed.
        /// </summary>
        public void AdvanceAISchedules(float hoursPassed)
        {
            if (m_schedule != null)
            {
                InitializeSpawnTimer();
                InitializeDespawnTimer();

                int currentTownieCount = GetTownieCount();

                if (currentTownieCount <= 0 || Mathf.Abs(hoursPassed) >= GameData.GlobalGameSettingsGameData.Instance.MinHoursPassedRequiredToReset)
                {
                    int newTownieCount = m_schedule.GetGoalTownieCount();

                    if (m_hasUpdatedSinceFullReset)
                    {
                        if (currentTownieCount > 0)
                        {
                            ClearTownies(currentTownieCount);
                        }

                        SpawnTownies(newTownieCount);
                    }
                    else
                    {
                        // Example: 5 active and a goal of 3 gives ClearTownies(2); 1 active and a
                        // goal of 3 gives SpawnTownies(2).
                        if (currentTownieCount != newTownieCount)
                        {
                            if (currentTownieCount < newTownieCount)
                            {
                                SpawnTownies(newTownieCount - currentTownieCount);
                            }
                            else
                            {
                                ClearTownies(currentTownieCount - newTownieCount);
                            }
                        }
                    }

                    m_hasUpdatedSinceFullReset = false;
                }
            }
        }

        private void Add()
        {
            // The schedule receives the current list so it can choose among townies using it.
            var townie = m_schedule.InstantiateRandomTownie(m_activeTownies);
            m_activeTownies.Add(townie);

            InitializeSpawnTimer();
        }

        /// <summary>
        /// Controllers without an AITownieSchedule are ignored, and duplicates are never added.
        /// </summary>
        public void AddSchedule(AIController aiController)
        {
            if (aiController.AITownieSchedule == null)
            {
                return;
            }
            
            if (m_activeTownies.Contains(aiController) == false)
            {
                m_activeTownies.Add(aiController);
            }
        }

        public void RemoveSchedule(AIController aiController)
        {
            if (aiController.AITownieSchedule == null)
            {
                return;
            }

            if (m_activeTownies.Contains(aiController))
            {
                // Removing a townie counts as a despawn, so Update's next spawn waits
                // m_timeBetweenDespawnAndSpawn.
                m_activeTownies.Remove(aiController);

                // Initialize the despawn timer here as well so that we are sure a respawn is spaced out from the despawn
                // Without this, it appears that they are always despawned and then respawn right away because the reinitilization only occurs on spawn.
                InitializeDespawnTimer();
            }
        }

        public int GetTownieCount()
        {
            int count = 0;

            for (int i = 0; i < m_activeTownies.Count; ++i)
            {
                if (m_activeTownies[i].gameObject.activeInHierarchy == true)
                {
                    ++count;
                }
            }

            return count;
        }

        /// <summary>
        /// Walks backward from the end and destroys up to count active townies, skipping inactive
        /// ones without counting them, and leaves the entries in m_activeTownies. Example: with [A
        /// active, B inactive, C active, D active] and count 2, D and C are destroyed.
        /// </summary>
        public void ClearTownies(int count)
        {
            for (int i = 0, iterationCount = m_activeTownies.Count - 1; iterationCount >= 0 && i < count; --iterationCount)
            {
                if (m_activeTownies[iterationCount].gameObject.activeInHierarchy == true)
                {
                    ResourceManager.DestroyGameObject(m_activeTownies[iterationCount].gameObject);
                    ++i;
                }
            }
        }

        private void SpawnTownies(int count)
        {
            // Every Add in the batch runs between the Begin and End calls, and each one also
            // resets the spawn timer.
            AITownieSchedule.BeginSpawningMidSchedule();
            for (int i = 0; i < count; ++i)
            {
                Add();
            }
            AITownieSchedule.EndSpawningMidSchedule();
        }

        /// <summary>
        /// These return null when no schedule is set.
        /// </summary>
        public List<IWaypoint> GetWaypoints()
        {
            if (m_schedule != null)
            {
                return m_schedule.Waypoints;
            }
            return null; 
        }

        public List<Waypoint> GetDespawnPoints()
        {
            if (m_schedule != null)
            {
                return m_schedule.DespawnPoints;
            }
            return null;
        }

        public List<Waypoint> GetSpawnPoints()
        {
            if (m_schedule != null)
            {
                return m_schedule.SpawnPoints;
            }
            return null;
        }

        /// <summary>
        /// Without a recorded unload time, a loaded save yields 0 hours and anything else yields
        /// float.MaxValue, which forces a reset. Example: unloaded at 36000s and loaded again at
        /// 43200s gives 7200s, which is 2.0 hours.
        /// </summary>
        private float GetHoursPassed()
        {
            float hoursPassed;
            if (GameState.LoadedGame == true)
            {
                hoursPassed = 0.0f;
            }
            else
            {
                hoursPassed = float.MaxValue;
            }

            if (ZoneManager.Instance)
            {
                GameData.MapType activeMap = ZoneManager.Instance.GetActiveMap();
                int unloadTime;
                if (m_unloadTimes.TryGetValue(activeMap, out unloadTime))
                {
                    int currentTime = WorldTime.Instance.CurrentTime.TotalSeconds;
                    GameTimeInterval timeSinceLastLoad = new GameTimeInterval(currentTime - unloadTime);
                    hoursPassed = timeSinceLastLoad.TotalSeconds / 3600.0f;
                }
            }

            return hoursPassed;
        }

        private void InitializeSpawnTimer()
        {
            m_timeSinceLastSpawn = 0.0f;
            // Random.Range with float arguments can return either bound.
            m_timeBetweenSpawns = UnityEngine.Random.Range(GameData.GlobalGameSettingsGameData.Instance.MinTimeBetweenSpawns, GameData.GlobalGameSettingsGameData.Instance.MaxTimeBetweenSpawns);
        }

        private void InitializeDespawnTimer()
        {
            m_timeSinceLastDespawn = 0.0f;
            m_timeBetweenDespawnAndSpawn = UnityEngine.Random.Range(GameData.GlobalGameSettingsGameData.Instance.MinTimeBetweenDespawnAndSpawn, GameData.GlobalGameSettingsGameData.Instance.MaxTimeBetweenDespawnAndSpawn);
        }
    }
}
