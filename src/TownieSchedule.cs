/*
 * Holds one area's townie population setup: spawnable prefabs, child waypoints sorted into spawn,
 * despawn and roaming points, and a goal count for each time slice. On enable it cleans the prefab
 * list, gathers waypoints and registers with the AI schedule manager's townie manager if
 * validation passes. On disable it unregisters. GetGoalTownieCount maps world time to a slice of
 * the referenced schedule and reads the count at the same index in ScheduleData.
 * InstantiateRandomTownie prefers prefabs that no active townie uses, and tags each new instance
 * with its prefab index.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public class TownieSchedule : MonoBehaviour
{
    [Serializable]
    public class ScheduleDataSet
    {
        [Serializable]
        public class TimeSliceData
        {
            [Tooltip("The goal townie count for this time slice.")]
            public int TownieCount = 0;
        }

        /// <summary>
        /// Indexed in parallel with ScheduleReference.TimeSlices. The index found there is used
        /// directly into this array.
        /// </summary>
        public TimeSliceData[] TimeSlices = new TimeSliceData[0];
    }


    [Tooltip("The schedule containing the time slices for controlling townie population.")]
    public ScheduleGameDataReference ScheduleReference = new ScheduleGameDataReference();
    [Tooltip("The schedule containing the goal townie count for each time slice.")]
    public ScheduleDataSet ScheduleData = new ScheduleDataSet();
    [Tooltip("Townie prefabs to instantiate into the scene.")]
    public List<GameObject> TowniePrefabs = new List<GameObject>();
    /// <summary>
    /// One flag per prefab, matching TowniePrefabs in length after InitializePrefabList. It is
    /// recomputed on every spawn.
    /// </summary>
    private List<bool> TowniePrefabsActive = new List<bool>();
    private List<int> TowniePrefabsInactiveIndices = new List<int>();

    private List<Waypoint> m_spawnPoints = new List<Waypoint>();
    private List<Waypoint> m_despawnPoints = new List<Waypoint>();
    private List<IWaypoint> m_waypoints = new List<IWaypoint>();

    private const int InvalidTimeSliceIndex = -1;

    public List<Waypoint> SpawnPoints
    {
        get { return m_spawnPoints; }
    }

    public List<Waypoint> DespawnPoints
    {
        get { return m_despawnPoints; }
    }

    public List<IWaypoint> Waypoints
    {
        get { return m_waypoints; }
    }

    /// <summary>
    /// Waypoints are gathered before linking because IsValidSchedule reads the spawn, despawn and
    /// waypoint lists.
    /// </summary>
    private void OnEnable()
    {
        InitializePrefabList();
        FindWaypoints();
        LinkToScheduleManager();
    }

    private void OnDisable()
    {
        if (SingletonBehavior<AIScheduleManager>.Instance)
        {
            SingletonBehavior<AIScheduleManager>.Instance.TownieManager.ClearSchedule(this);
        }
    }

    /// <summary>
    /// Returns 0 when there are no prefabs or when no time slice covers the current hour.
    /// </summary>
    public int GetGoalTownieCount()
    {
        if (TowniePrefabs.Count == 0)
        {
            return 0;
        }

        float timeAsHours = SingletonBehavior<WorldTime>.Instance.CurrentTime.GetTimeAsHours();
        int timeSliceIndex = GetTimeSliceIndex(timeAsHours);
        if (timeSliceIndex == InvalidTimeSliceIndex)
        {
            return 0;
        }
        return ScheduleData.TimeSlices[timeSliceIndex].TownieCount;
    }

    public AIController InstantiateRandomTownie(List<AIController> activeTownies)
    {
        // Reset the active flags to determine which prefabs we haven't spawned from yet.
        for (int i = 0; i < TowniePrefabsActive.Count; ++i)
        {
            TowniePrefabsActive[i] = false;
        }
        // Only townies active in the hierarchy mark their prefab as used. Prefab indices outside
        // this list's range are ignored.
        for (int i = 0; i < activeTownies.Count; i++)
        {
            if (activeTownies[i].gameObject.activeInHierarchy)
            {
                int index = activeTownies[i].AITownieSchedule.PrefabIndex;
                if (index >= 0 && index < TowniePrefabsActive.Count)
                {
                    TowniePrefabsActive[index] = true;
                }
            }
        }

        // Create a list of indices of prefabs that aren't being used.
        TowniePrefabsInactiveIndices.Clear();
        for (int i = 0; i < TowniePrefabsActive.Count; ++i)
        {
            if (!TowniePrefabsActive[i])
            {
                TowniePrefabsInactiveIndices.Add(i);
            }
        }

        // Select a prefab to spawn.
        int prefabIndex;
        if (TowniePrefabsInactiveIndices.Count > 0)
        {
            // We have prefabs that aren't actively populated in the world.  Choose a random one.
            IListExtender.Shuffle(TowniePrefabsInactiveIndices);
            prefabIndex = OEIRandom.Element<int>(TowniePrefabsInactiveIndices);
        }
        else
        {
            // All prefabs are already spawned.  Just pick a totally random one.
            prefabIndex = UnityEngine.Random.Range(0, TowniePrefabs.Count);
        }

        // Instantiate the prefab at a random location.
        GameObject prefab = TowniePrefabs[prefabIndex];
        GameObject townie = Game.ResourceManager.InstantiateObject<GameObject>(prefab, Game.RootObjectContainer.ContainerType.LocalScene);
        SingletonBehavior<ZoneManager>.Instance.ParentGameObjectToZoneMap(townie,
            SingletonBehavior<ZoneManager>.Instance.GetActiveMap());

        Game.AITownieSchedule townieSchedule = Game.ResourceManager.AddComponent<Game.AITownieSchedule>(townie);
        // Passes the chosen prefab index to the new component. The in-use check above reads
        // PrefabIndex from each active townie's component.
        townieSchedule.Initialize(prefabIndex);

        Game.AlphaControl alphaControl = Game.ResourceManager.GetOrAddComponent<Game.AlphaControl>(townie);
        // The townie starts fully transparent.
        alphaControl.Alpha = 0f;

        AIController aiController = townie.GetComponent<AIController>();
        aiController.ReInitializeDefaultBehavior();

        return aiController;
    }

    /// <summary>
    /// Nulls are removed before the flags are sized, so flag indices line up with prefab indices.
    /// </summary>
    private void InitializePrefabList()
    {
        // Remove any null entries from the list as bad data.
        UnityObjectUtilities.RemoveAllNull(TowniePrefabs);
        TowniePrefabsActive.Clear();
        for (int i = 0; i < TowniePrefabs.Count; ++i)
        {
            TowniePrefabsActive.Add(false);
        }
    }

    /// <summary>
    /// FadeIn waypoints become spawn points, FadeOut waypoints become despawn points, and all
    /// others are general waypoints. Each meeting point is added as a single entry and its member
    /// waypoints are removed, so they are not listed twice.
    /// </summary>
    private void FindWaypoints()
    {
        Waypoint[] waypoints = GetComponentsInChildren<Waypoint>();
        MeetingPoint[] meetingPoints = GetComponentsInChildren<MeetingPoint>();

        m_spawnPoints.Clear();
        m_despawnPoints.Clear();
        m_waypoints.Clear();

        for (int i = 0; i < waypoints.Length; ++i)
        {
            if (waypoints[i].InteractionType == Waypoint.WaypointInteractionType.FadeIn)
            {
                m_spawnPoints.Add(waypoints[i]);
            }
            else if (waypoints[i].InteractionType == Waypoint.WaypointInteractionType.FadeOut)
            {
                m_despawnPoints.Add(waypoints[i]);
            }
            else
            {
                m_waypoints.Add(waypoints[i]);
            }
        }

        for (int i = 0; i < meetingPoints.Length; ++i)
        {
            MeetingPoint meetingPoint = meetingPoints[i];
            m_waypoints.Add(meetingPoint);
            for (int j = 0; j < meetingPoint.Waypoints.Length; ++j)
            {
                m_waypoints.Remove(meetingPoint.Waypoints[j]);
            }
        }
    }

    /// <summary>
    /// The on-screen warning also appears when the schedule manager is missing, not only when
    /// validation fails.
    /// </summary>
    private void LinkToScheduleManager()
    {
        if (SingletonBehavior<AIScheduleManager>.Instance && IsValidSchedule())
        {
            SingletonBehavior<AIScheduleManager>.Instance.TownieManager.SetSchedule(this);
        }
        else
        {
            UIDebug.LogOnScreenWarning("Townie schedule is invalid (missing spawn points or not enough waypoints).",
                UIDebug.Department.Design, 10f);
        }
    }

    /// <summary>
    /// The first matching slice wins, and both bounds are inclusive. A 22-to-6 slice spans
    /// midnight: at hour 23 it matches, and at 12 it is skipped. Equal start and end take the
    /// second branch and match every hour; for example, 8-to-8 matches hour 3.
    /// </summary>
    private int GetTimeSliceIndex(float timeAsHours)
    {
        for (int i = 0; i < ScheduleReference.TimeSlices.Length; ++i)
        {
            TimeSliceStructure timeSlice = ScheduleReference.TimeSlices[i];
            if (timeSlice.StartTime < timeSlice.EndTime)
            {
                // Handle the start/end time nmormally if they don't span midnight.
                if (timeAsHours < timeSlice.StartTime || timeAsHours > timeSlice.EndTime)
                    continue;
            }
            else
            {
                // Handle the start/end time inversely if they span midnight.
                if (timeAsHours < timeSlice.StartTime && timeAsHours > timeSlice.EndTime)
                    continue;
            }

            return i;
        }

        return InvalidTimeSliceIndex;
    }

    /// <summary>
    /// A meeting point counts as its member waypoints. minWaypointsInOnePoint holds the largest
    /// meeting point size and is at least 1. For example, 3 plain waypoints plus a 4-member meeting
    /// point give a total of 7 and a limit of 7 + 2 - 4 = 5, so a peak count of 6 is invalid. With
    /// no waypoints at all, the count check is skipped.
    /// </summary>
    private bool IsValidSchedule()
    {
        if (m_spawnPoints.Count == 0 || m_despawnPoints.Count == 0)
        {
            return false;
        }

        int maxTowniesSpawned = 0;
        for (int i = 0; i < ScheduleData.TimeSlices.Length; ++i)
        {
            if (ScheduleData.TimeSlices[i].TownieCount > maxTowniesSpawned)
            {
                maxTowniesSpawned = ScheduleData.TimeSlices[i].TownieCount;
            }
        }

        int totalWaypointsCount = 0;
        int minWaypointsInOnePoint = 1;
        for (int i = 0; i < m_waypoints.Count; ++i)
        {
            MeetingPoint meetingPoint = m_waypoints[i] as MeetingPoint;
            if (meetingPoint != null)
            {
                if (meetingPoint.Waypoints.Length > minWaypointsInOnePoint)
                {
                    minWaypointsInOnePoint = meetingPoint.Waypoints.Length;
                }
                totalWaypointsCount += meetingPoint.Waypoints.Length;
            }
            else
            {
                totalWaypointsCount++;
            }
        }

        // If there are fewer waypoints than needed spawn points, it's invalid.
        if (totalWaypointsCount > 0 && maxTowniesSpawned > totalWaypointsCount + 2 - minWaypointsInOnePoint)
        {
            return false;
        }

        return true;
    }
}
