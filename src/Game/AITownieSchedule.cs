using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.AI;
using Game.GameData;
using Game.AI;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	// Town AI follow a schedule: they appear at a spawn point, visit a number of meeting points
	// chosen by weight, and then leave the game area through a despawn point.

	[Serializable]
	public class AITownieSchedule : OnyxBehavior, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("63a5c186-41d5-4851-aa7d-9ce58a2e93e1");

		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public Guid m_spawnWaypointGuid = new Guid("00000000-0000-0000-0000-000000000000");
			[NonSerialized]
			public Guid m_currentIWaypointGuid = new Guid("00000000-0000-0000-0000-000000000000");
			[NonSerialized]
			public Guid m_currentWaypointGuid = new Guid("00000000-0000-0000-0000-000000000000");
			[NonSerialized]
			public float m_currentWaypointTime = 0f;
			[NonSerialized]
			public int m_waypointsVisited = 0;
			[NonSerialized]
			public int m_waypointsToVisit = 0;
			[NonSerialized]
			public int m_prefabIndex = -1;
		};

		public const int SaveVersion = 1;

		[HideInInspector]
		private PersistentData m_persistentAITownieSchedule = new PersistentData();

		private AIController m_aiController;
		private Mover m_mover;
		private Waypoint m_spawnWaypoint;
		private IWaypoint m_currentIWaypoint;
		private Waypoint m_currentWaypoint;
		private static bool s_midSchedule = false;
		private static List<Waypoint> s_tempReservedWaypoints = new List<Waypoint>();
		private static NavMeshPath s_navMeshPath;

		[NonSerialized]
		private int m_loadVersion;

		public Waypoint CurrentWaypoint { get { return m_currentWaypoint; } }
		public float CurrentWaypointTime { get { return m_currentWaypointTime; } }
		public bool IsComplete { get { return m_waypointsVisited >= m_waypointsToVisit; } }
		public int PrefabIndex { get { return m_prefabIndex; } }

		private Guid m_spawnWaypointGuid { get { return m_persistentAITownieSchedule.m_spawnWaypointGuid; } set { m_persistentAITownieSchedule.m_spawnWaypointGuid = value; } }
		private Guid m_currentIWaypointGuid { get { return m_persistentAITownieSchedule.m_currentIWaypointGuid; } set { m_persistentAITownieSchedule.m_currentIWaypointGuid = value; } }
		private Guid m_currentWaypointGuid { get { return m_persistentAITownieSchedule.m_currentWaypointGuid; } set { m_persistentAITownieSchedule.m_currentWaypointGuid = value; } }
		private float m_currentWaypointTime { get { return m_persistentAITownieSchedule.m_currentWaypointTime; } set { m_persistentAITownieSchedule.m_currentWaypointTime = value; } }
		private int m_waypointsVisited { get { return m_persistentAITownieSchedule.m_waypointsVisited; } set { m_persistentAITownieSchedule.m_waypointsVisited = value; } }
		private int m_waypointsToVisit { get { return m_persistentAITownieSchedule.m_waypointsToVisit; } set { m_persistentAITownieSchedule.m_waypointsToVisit = value; } }
		private int m_prefabIndex { get { return m_persistentAITownieSchedule.m_prefabIndex; } set { m_persistentAITownieSchedule.m_prefabIndex = value; } }

		protected override void OnyxEnable()
		{
			// Post-load, the waypoint references are not yet restored; resolve them from the saved IDs.
			if( m_currentWaypoint == null && m_currentWaypointGuid != Guid.Empty )
            {
				m_spawnWaypoint = GetWaypointByID( m_spawnWaypointGuid );
				m_currentWaypoint = GetWaypointByID( m_currentWaypointGuid );
				m_currentIWaypoint = GetIWaypointByID( m_currentIWaypointGuid );
            }
        }

		protected override void OnyxDisable()
		{
			//Called before save.
			CacheSaveData();
		}

		public virtual void PreSave()
        {
			//Must be called before save.
			//Script is Disabled (and Enabled) at Load-time.
			//Script is Disabled pre-Save (only!) if Persistent Container is Invalid,
			// and so PostSave / OnyxDisable would never be called.
			//To satisfy these conditions and use these methods, need to cache in PreSave,
			// which is called before Container is Disabled pre-Save explicitly.
			if( isActiveAndEnabled )
            {
				CacheSaveData();
            }
		}

		private void CacheSaveData()
		{
			m_spawnWaypointGuid = GetWaypointID( m_spawnWaypoint );
			m_currentWaypointGuid = GetWaypointID( m_currentWaypoint );
			m_currentIWaypointGuid = GetIWaypointID( m_currentIWaypoint );
			if( m_aiController.BehaviorStack.IsExecutingDefaultBehavior()
				&& m_aiController.BehaviorStack.CurrentBehavior.CurrentState is UseWaypointState )
			{
				UseWaypointState useWaypointState = m_aiController.BehaviorStack.CurrentBehavior.CurrentState as UseWaypointState;
				m_currentWaypointTime = useWaypointState.UseTime;
			}
			else
			{
				m_currentWaypointTime = 0f;
			}
		}

		public virtual void PostLoad()
        {
			//Called at end of Load Scene,
			// but before Scene is returned to SaveState.
			m_spawnWaypoint = GetWaypointByID( m_spawnWaypointGuid );
			m_currentWaypoint = GetWaypointByID( m_currentWaypointGuid );
			m_currentIWaypoint = GetIWaypointByID( m_currentIWaypointGuid );
		}

		private Guid GetWaypointID( Waypoint waypoint )
		{
			if( waypoint == null ) return Guid.Empty;
			return InstanceID.GetObjectID( waypoint.gameObject );
		}

		private Guid GetIWaypointID( IWaypoint iWaypoint )
		{
			MonoBehaviour monoBehaviour = iWaypoint as MonoBehaviour;
			if( monoBehaviour == null ) return Guid.Empty;
			return InstanceID.GetObjectID( monoBehaviour.gameObject );
		}

		private Waypoint GetWaypointByID( Guid waypointGuid )
		{
			GameObject gameObject = InstanceID.GetObjectByID( waypointGuid );
			if( (bool)gameObject )
            {
				return gameObject.GetComponent<Waypoint>();
            }
			return null;
		}

		private IWaypoint GetIWaypointByID( Guid iWaypointGuid )
		{
			GameObject gameObject = InstanceID.GetObjectByID( iWaypointGuid );
			if( (bool)gameObject )
            {
				return gameObject.GetComponent( typeof( IWaypoint ) ) as IWaypoint;
            }
			return null;
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
			m_aiController = GetComponent<AIController>();
			m_mover = GetComponent<Mover>();
		}

		public void Initialize( int prefabIndex )
		{
			m_prefabIndex = prefabIndex;

			InitializeSchedule();

			PlaceOnSchedule();
		}

		private void InitializeSchedule()
		{
			// Get a random number of meeting points to visit between the configured minimum and maximum.
			m_waypointsToVisit = UnityEngine.Random.Range( GlobalGameSettingsGameData.Instance.MinWaypointsToVisit, GlobalGameSettingsGameData.Instance.MaxWaypointsToVisit + 1 );

			// If no meeting points are available, cap the number of waypoints to visit to zero.
			List<IWaypoint> dayWaypoints = AIScheduleManager.Instance.TownieManager.GetWaypoints();
			if( dayWaypoints == null || dayWaypoints.Count == 0 )
			{
				m_waypointsToVisit = 0;
			}

			// Assign a spawnpoint.
			m_spawnWaypoint = GetSpawnWaypoint();

			if( s_midSchedule )
			{
				// Calculate how many meeting points the AI has already visited.
				// If the AI is at their maximum, then their next waypoint should be a spawnpoint.
				m_waypointsVisited = UnityEngine.Random.Range( 0, m_waypointsToVisit + 1 );
				if( m_waypointsVisited >= m_waypointsToVisit )
				{
					// Grab a despawn waypoint.
					m_currentWaypoint = GetDespawnWaypoint();
					m_currentIWaypoint = m_currentWaypoint;
				}
				else
				{
					// Grab a meeting point to visit.
					m_currentIWaypoint = GetNextWaypoint();
					if( m_currentIWaypoint != null )
					{
						m_currentWaypoint = m_currentIWaypoint.GetWaypoint();
						m_currentWaypoint.Reserve();
						s_tempReservedWaypoints.Add( m_currentWaypoint );
					}
				}
			}
			else
			{
				m_waypointsVisited = 0;
			}
		}

		private void PlaceOnSchedule()
		{
			if( s_midSchedule && m_currentWaypoint != null )
			{
				// Get the total distance between the spawn and current waypoints
				float travelDistance = CalculateTravelDistance( m_spawnWaypoint, m_currentWaypoint );

				// Get the walk speed of the unit.
				float walkSpeed = m_mover.GetWalkSpeed();

				// Calculate a general idea of travel time for an AI on their way to the waypoint.
				float travelTime = travelDistance / walkSpeed;

				// Get the amount of time spent at the meeting point.
				float midVisitDuration = m_currentWaypoint.PauseTime;

				// See whether or not they move toward or linger at the meeting point.
				float interpolationSeed = UnityEngine.Random.Range( 0f, travelTime + midVisitDuration );
				if( interpolationSeed < travelTime )
				{
					transform.position = CalculateTravelPosition( ( interpolationSeed / travelTime ) * travelDistance, travelDistance );
				}
				else
				{
					transform.position = m_currentWaypoint.transform.position;
					m_currentWaypointTime = interpolationSeed - travelTime;
				}
			}
			else
			{
				transform.position = m_spawnWaypoint.transform.position;
			}

			m_aiController.RecordRetreatPosition( transform.position );
		}

		public void ChooseNextWaypoint()
		{
			// Reset waypoint timer.
			m_currentWaypointTime = 0f;

			// Increment the amount of waypoints visited.
			if( m_currentIWaypoint != null )
			{
				m_waypointsVisited++;
			}

			// Get a new waypoint.
			if( m_waypointsVisited >= m_waypointsToVisit )
			{
				m_currentWaypoint = GetDespawnWaypoint();
				m_currentIWaypoint = m_currentWaypoint;
			}
			else
			{
				m_currentIWaypoint = GetNextWaypoint();
				m_currentWaypoint = ( m_currentIWaypoint == null ) ? null : m_currentIWaypoint.GetWaypoint();
			}
		}

		public void ClearCurrentWaypointTime()
		{
			m_currentWaypointTime = 0f;
		}

		public void ReactToWeather( AIController.WeatherReactionType weatherReactionType )
		{
			if( m_aiController.IsExecutingDefaultBehavior && m_waypointsVisited < m_waypointsToVisit )
			{
				// If we are leaving cover, only choose a new waypoint if the current one is a weather cover waypoint.
				if( weatherReactionType == AIController.WeatherReactionType.SeekCover
					|| ( weatherReactionType == AIController.WeatherReactionType.LeaveCover && m_currentIWaypoint != null && m_currentIWaypoint.UseForWeatherCover ) )
				{

					// Choose a new waypoint and apply it to the AI.
					ChooseNextWaypoint();
					m_aiController.ReInitializeDefaultBehavior();
				}
			}
		}

		private Waypoint GetSpawnWaypoint()
		{
			// Cache the spawnpoints list.
			var spawnpoints = AIScheduleManager.Instance.TownieManager.GetSpawnPoints();
			if( spawnpoints == null )
			{
				return null;
			}

			int spawnpointCount = spawnpoints.Count;

			// Calculate the bias as a sum of the weight values.
			float bias = 0f;
			int i;
			for( i = 0; i < spawnpointCount; i++ )
			{
				bias += spawnpoints[ i ].TownieScheduleWeight;
			}

			// Get a random waypoint based on weights.
			float seed = UnityEngine.Random.Range( 0f, bias );
			bias = 0f;

			for( int j = 0; j < spawnpointCount; j++ )
			{
				bias += spawnpoints[ j ].TownieScheduleWeight;
				if( seed <= bias )
				{
					return spawnpoints[ j ];
				}
			}

			// Nothing chosen.
			return null;
		}

		private Waypoint GetDespawnWaypoint()
		{
			// Cache the despawnpoints list.
			var despawnpoints = AIScheduleManager.Instance.TownieManager.GetDespawnPoints();
			if( despawnpoints == null )
			{
				return null;
			}

			int waypointCount = despawnpoints.Count;

			// Calculate the bias as a sum of the weight values.
			float bias = 0f;
			int i;
			for( i = 0; i < waypointCount; i++ )
			{
				bias += despawnpoints[ i ].TownieScheduleWeight;
			}

			// Get a random waypoint based on weights.
			float seed = UnityEngine.Random.Range( 0f, bias );
			bias = 0f;

			for( int j = 0; j < waypointCount; j++ )
			{
				bias += despawnpoints[ j ].TownieScheduleWeight;
				if( seed <= bias )
				{
					return despawnpoints[ j ];
				}
			}

			// Nothing chosen.
			return null;
		}

		private IWaypoint GetNextWaypoint()
		{
			if( WeatherManager.Instance.IsCurrentConditionTreacherous )
			{
				if( m_aiController.IsExecutingDefaultBehavior && m_currentIWaypoint != null && m_currentIWaypoint.UseForWeatherCover && m_currentWaypoint != null )
				{
					return m_currentIWaypoint;
				}

				// The weather is treacherous, so pick a waypoint for weather cover.
				IWaypoint chosenWaypoint = Waypoint.GetWeatherCoverWaypoint( transform.position );
				if( chosenWaypoint != null )
				{
					return chosenWaypoint;
				}
			}

			return GetNormalWaypoint();
		}

		private IWaypoint GetNormalWaypoint()
		{
			// Cache the waypoints list.
			var waypoints = AIScheduleManager.Instance.TownieManager.Schedule.Waypoints;
			Waypoint waypoint;

			// Calculate the bias as a sum of the weight values.
			float bias = 0f;
			int i;

			for( i = 0; i < waypoints.Count; i++ )
			{
				if( waypoints[ i ] == m_currentIWaypoint ) continue;

				waypoint = waypoints[ i ].GetWaypoint();
				if( waypoint == null || waypoint.IsReservedOrOccupied || !waypoint.gameObject.activeSelf ) continue;

				bias += GetWeight( waypoints[ i ], waypoint );
			}

			// Get a random waypoint based on weights.
			float seed = UnityEngine.Random.Range( 0f, bias );
			bias = 0f;

			for( int j = 0; j < waypoints.Count; j++ )
			{
				if( waypoints[ j ] == m_currentIWaypoint ) continue;

				waypoint = waypoints[ j ].GetWaypoint();
				if( waypoint == null || waypoint.IsReservedOrOccupied || !waypoint.gameObject.activeSelf ) continue;

				float weight = GetWeight( waypoints[ j ], waypoint );
				bias += weight;

				if( weight > 0f && seed <= bias )
				{
					return waypoints[ j ];
				}
			}

			// Nothing chosen - stay where we are
			return null;
		}

		private float GetWeight( IWaypoint iWaypoint, Waypoint waypoint )
		{
			float bias = 1f;

			if( iWaypoint.IsPartiallyOccupied() )
			{
				bias += GlobalGameSettingsGameData.Instance.OccupiedMeetingPointBias;
			}

			// Only do the distance checks if the AI is not spawning mid-schedule.
			if( !s_midSchedule )
			{
				float distance = Onyx.Math.Distance2D( waypoint.transform.position, transform.position );

				if( distance < GlobalGameSettingsGameData.Instance.MediumDistanceThreshold )
				{
					bias += GlobalGameSettingsGameData.Instance.ShortDistanceBias;
				}
				else if( distance < GlobalGameSettingsGameData.Instance.LongDistanceThreshold )
				{
					bias += GlobalGameSettingsGameData.Instance.MediumDistanceBias;
				}
				else if( distance < GlobalGameSettingsGameData.Instance.VeryLongDistanceThreshold )
				{
					bias += GlobalGameSettingsGameData.Instance.LongDistanceBias;
				}
				else
				{
					bias += GlobalGameSettingsGameData.Instance.VeryLongDistanceBias;
				}
			}

			// This is a weather waypoint, it cannot be given.
			if( iWaypoint.UseForWeatherCover )
			{
				bias = 0f;
			}

			return bias * iWaypoint.TownieScheduleWeight;
		}

		public static void BeginSpawningMidSchedule()
		{
			s_midSchedule = true;
		}

		public static void EndSpawningMidSchedule()
		{
			for( int i = 0; i < s_tempReservedWaypoints.Count; i++ )
			{
				s_tempReservedWaypoints[ i ].ClearReservation();
			}

			s_tempReservedWaypoints.Clear();
			s_midSchedule = false;
		}

		// All of these Vector3 positions are actually positions on a NavMesh.
		private float CalculateTravelDistance( Waypoint start, Waypoint end )
		{
			// Calculate a path first.
			s_navMeshPath = NavMeshUtility.PreallocatedNavMeshPath;
			m_mover.NavMeshCalculatePath( start.transform.position, end.transform.position, s_navMeshPath );

			// Verify that a good path can be used for not jump travel.
			if( s_navMeshPath.status != NavMeshPathStatus.PathComplete )
			{
				return 0f;
			}

			float travelDistance = 0f;
			var corners = NavMeshUtility.s_corners;

			int count = s_navMeshPath.GetCornersNonAlloc( corners );
			for( int i = 0; i < count - 1; i++ )
			{
				travelDistance += Onyx.Math.Distance2D( corners[ i ], corners[ i + 1 ] );
			}

			return travelDistance;
		}

		private Vector3 CalculateTravelPosition( float travelDistance, float pathLength )
		{
			if( s_navMeshPath.status != NavMeshPathStatus.PathComplete )
			{
				return Vector3.zero;
			}

			float pathArcLength = 0f;
			var corners = NavMeshUtility.s_corners;
			int count = s_navMeshPath.GetCornersNonAlloc( corners );

			for( int i = 0; i < count - 1; i++ )
			{
				float stepDistance = Onyx.Math.Distance2D( corners[ i ], corners[ i + 1 ] );

				if( travelDistance > pathArcLength && travelDistance <= pathArcLength + stepDistance )
				{
					Vector3 stepLerpedPosition = Vector3.Lerp( corners[ i ], corners[ i + 1 ], ( travelDistance - pathArcLength ) / stepDistance );
					if( NavMeshUtility.GetPositionOnNavMesh( stepLerpedPosition, m_mover, out Vector3 onNavPosition ) )
					{
						return onNavPosition;
					}
					return stepLerpedPosition;
				}

				pathArcLength += stepDistance;
			}

			UIDebug.LogOnScreenWarning( "Townie Schedule Mid-Travel calculations failed!", UIDebug.Department.Programming, 10f );
			return Vector3.zero;
		}

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		public virtual bool ShouldSave()
		{
			return true;
		}

		public virtual void Save( System.IO.BinaryWriter writer )
		{
			PersistentUtils.WriteGuid( writer, m_persistentAITownieSchedule.m_spawnWaypointGuid );
			PersistentUtils.WriteGuid( writer, m_persistentAITownieSchedule.m_currentIWaypointGuid );
			PersistentUtils.WriteGuid( writer, m_persistentAITownieSchedule.m_currentWaypointGuid );
			PersistentUtils.WriteFloat( writer, m_persistentAITownieSchedule.m_currentWaypointTime );
			PersistentUtils.WriteInt( writer, m_persistentAITownieSchedule.m_waypointsVisited );
			PersistentUtils.WriteInt( writer, m_persistentAITownieSchedule.m_waypointsToVisit );
			PersistentUtils.WriteInt( writer, m_persistentAITownieSchedule.m_prefabIndex );
		}

		public virtual void SaveJson( StringBuilder writer )
		{
			PersistentUtils.WriteJsonGuid( writer, "m_spawnWaypointGuid", m_persistentAITownieSchedule.m_spawnWaypointGuid );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonGuid( writer, "m_currentIWaypointGuid", m_persistentAITownieSchedule.m_currentIWaypointGuid );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonGuid( writer, "m_currentWaypointGuid", m_persistentAITownieSchedule.m_currentWaypointGuid );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonFloat( writer, "m_currentWaypointTime", m_persistentAITownieSchedule.m_currentWaypointTime );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonInt( writer, "m_waypointsVisited", m_persistentAITownieSchedule.m_waypointsVisited );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonInt( writer, "m_waypointsToVisit", m_persistentAITownieSchedule.m_waypointsToVisit );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonInt( writer, "m_prefabIndex", m_persistentAITownieSchedule.m_prefabIndex );
		}

		public virtual void Load( System.IO.BinaryReader reader, int version )
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

			switch( m_loadVersion )
			{
				case SaveVersion:
					LoadVersion1( reader );
					break;
				default:
					throw new System.Exception( "Invalid version number " + version + " passed into AITownieSchedule." );
			}
		}

		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, SaveVersion );
		}

		private void LoadVersion1( System.IO.BinaryReader reader )
		{
			m_persistentAITownieSchedule.m_spawnWaypointGuid = PersistentUtils.ReadGuid( reader );
			m_persistentAITownieSchedule.m_currentIWaypointGuid = PersistentUtils.ReadGuid( reader );
			m_persistentAITownieSchedule.m_currentWaypointGuid = PersistentUtils.ReadGuid( reader );
			m_persistentAITownieSchedule.m_currentWaypointTime = PersistentUtils.ReadFloat( reader );
			m_persistentAITownieSchedule.m_waypointsVisited = PersistentUtils.ReadInt( reader );
			m_persistentAITownieSchedule.m_waypointsToVisit = PersistentUtils.ReadInt( reader );
			m_persistentAITownieSchedule.m_prefabIndex = PersistentUtils.ReadInt( reader );
		}
	}
}
