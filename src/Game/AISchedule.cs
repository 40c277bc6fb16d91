/*
 * Tracks where a scheduled AI character should be along its daily schedule of interaction objects,
 * both while it is loaded and while it is only simulated offscreen. Each frame, Update adds travel
 * time on the current leg (start node to current destination node) and detects arrival either by
 * real distance or by an estimate from walk speed. When the active time slice names a new object,
 * Update queues it behind a random delay and then starts a new path. AdvanceSchedule fast-forwards
 * instead: CalculateCurrentSchedulePosition consumes whole legs from elapsed game time, and
 * PlaceAIOnSchedulePath and HandlePatrolSchedulePlacement then move the transform along navmesh
 * corners or a waypoint patrol. SetAIController must run first, because nearly every method reads
 * the controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.AI;
using Onyx;
using Game.GameData;

namespace Game
{
	/// <summary>
	/// The class runs the OnScheduleTimeSliceChanged script event from Update when a queued
	/// destination becomes the new desired destination.
	/// </summary>
	[ScriptEventType(Game.ScriptEvent.ScriptEvents.OnScheduleTimeSliceChanged)]
	public class AISchedule
	{
		/// <summary>
		/// Sentinel returned by the time slice lookups when nothing matches. It is also the
		/// starting value of m_previousTimeSliceIndex, so the first lookup knows to compute a
		/// previous slice.
		/// </summary>
		private const int InvalidTimeSliceIndex = -1;

		//
		// Properties
		//
		public bool IsOnDestination
		{
			// Set by PlaceAIOnSchedulePath and HandlePatrolSchedulePlacement: true when the AI was
			// placed on an interaction object or waypoint, and false when it was placed partway
			// along a path.
			get { return m_isOnDestination;	}
		}

		/// <summary>
		/// The waypoint the patrol placement chose for the AI to stand at or walk toward next. It
		/// is null when the AI is not at a patrol destination.
		/// </summary>
		public Waypoint QueuedPatrolPoint
		{
			get { return m_queuedPatrolPoint; }
		}

        public GameObject CurrentDestinationObject
        {
            // Resolved through PathNode, so a scene transition yields its first party interaction
            // point. The value is null while the object is not loaded.
            get { return m_currentDestinationNode.ObjectToPathTo;  }
        }

        public Guid CurrentDestinationObjectGuid
        {
            get { return m_currentDestinationNode.Guid;  }
        }

        public Guid DesiredDestinationObjectGuid
        {
            get { return m_desiredDestinationNode.Guid; }
        }

        public GameObject DesiredDestinationObject
        {
            get { return m_desiredDestinationNode.ObjectToPathTo; }
        }

		private bool ZoneManaged
		{
			// Uses Unity's object truthiness: the flag captured in SetAIController only counts
			// while a ZoneManager instance still exists.
			get { return m_isZoneManaged && ZoneManager.Instance; }
		}

        //
        // Methods
        //

        private static int CompareTimeSlice( TimeSliceStructure first, TimeSliceStructure second )
        {
            // Null slices sort after every non-null slice.
            if ( first == null )
            {
                return 1;
            }

            if ( second == null )
            {
                return -1;
            }
            
            float start1 = first.StartTime;
            float end1 = first.EndTime;
            // A slice that crosses midnight has its end pushed forward a day, e.g. 22 to 6 in a
            // 24-hour day becomes 22 to 30, so end times compare on one line.
            if (end1 < start1)
            {
                end1 += WorldTime.Instance.HoursPerDay;
            }
            float start2 = second.StartTime;
            float end2 = second.EndTime;
            if (end2 < start2)
            {
                end2 += WorldTime.Instance.HoursPerDay;
            }

            // Slices are ordered by end time ascending. When end times are equal, the later start
            // sorts first, so a shorter slice comes before a longer one that ends at the same
            // hour.
            if (end1 == end2)
            {
                if (start1 < start2)
                {
                    return 1;
                }
                else if (start1 > start2)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if (end1 < end2)
                {
                    return -1;
                }
                else if (end1 > end2)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

		public void SetAIController( Game.AIController aiController )
		{
			// Clear wipes the path and queue state before the new controller is bound. Zone
			// management is decided once here, not on each query.
			Clear();

			m_aiController = aiController;
			// May be null for AIs without a Mover. GetEstimatedWalkSpeed falls back to a global
			// speed in that case.
			m_mover = m_aiController.GetComponent<Mover>();
			m_isZoneManaged = false;
			if ( ZoneManager.Instance && ZoneManager.Instance.IsZoneManaged( m_aiController.gameObject ) )
			{
				m_isZoneManaged = true;
			}
		}

		public bool IsScheduleOwnerLoaded()
		{
			// Unity's null check, so this is false once the controller object has been destroyed.
			return m_aiController ? true : false;
		}

		public void Update()
		{
			// Loading, pause, conversations, combat, scripted behavior, party membership and death
			// all suspend schedule progress.
			if ( !ShouldUpdate() )
			{
				return;
			}

			// Early out in case we never were initialized properly or our scene is never loaded
            if (m_startPointNode.Guid == Guid.Empty)
			{
				// The start node is picked lazily, so a schedule whose objects were not yet
				// resolvable simply retries on a later frame.
				if(!HasInteractionObjects())
                {
                    return;
                }
                m_startPointNode.Guid = GetStartingInteractionObjectGuid();
                if (m_startPointNode.Guid == Guid.Empty)
				{
					return;
				}
			}

            // Move along current leg of path, and re-evaluate new path if we are done
            if ( m_currentDestinationNode.Guid != Guid.Empty && m_waitTimer <= 0.0f )
            {
                // Travel time accrues only while a leg exists and no transition delay is pending.
                // Multiplied by walk speed, it becomes the estimated distance used by offscreen
                // arrival and placement.
                m_currentTravelTimeBetweenObjects += Time.deltaTime;
                if ( HasArrivedToNextNode() )
                {
                    // On arrival the reached node becomes the start, and the next leg toward the
                    // desired destination is chosen.
                    HandleNextLegOfPath( true );
                }
            }
			// Time spent at the final destination is read later by HandlePatrolSchedulePlacement
			// to place the AI along a patrol.
			if( m_startPointNode.Guid == m_desiredDestinationNode.Guid )
			{
				m_currentTimeAtDestination += Time.deltaTime;
			}

			// Update/handle queued destination
            ScriptEvent scriptEvent = null;
            if (m_queuedDestinationGuid != Guid.Empty)
			{
				// The countdown returns before the slice check, so no new destination can be
				// queued while a delay runs.
				if(m_waitTimer > 0)
				{
					// The timer is set in game-clock units, so real frame time is scaled by the
					// game-to-real ratio here.
					m_waitTimer -= Time.deltaTime * WorldTimeSettings.TimeComponent.GameToRealTimeRatio;
					return;
				}
				m_waitTimer = 0.0f;

				// The queued object is promoted to desired destination, and the time spent there
				// restarts from zero.
				m_desiredDestinationNode.Guid = m_queuedDestinationGuid;
                m_queuedDestinationGuid = Guid.Empty;
				m_currentTimeAtDestination = 0.0f;
				// Builds the first leg from the previous slice's object and reparents the AI into
				// that node's zone map.
				HandleNewPathStart( m_desiredDestinationNode.Guid, true );

				// Script authors hook OnScheduleTimeSliceChanged to react when the AI starts
				// moving to its next slice.
				scriptEvent = m_aiController.GetComponent<ScriptEvent>();
				if( scriptEvent != null )
				{
					scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnScheduleTimeSliceChanged);
				}
			}

			// Handle schedule update
			int currentTimeSliceIndex = GetCurrentTimeSliceIndex();
            // Nothing happens when no slice covers the current hour.
            if ( currentTimeSliceIndex != InvalidTimeSliceIndex )
            {
				// InteractionObjects is indexed with the same index as
				// ScheduleReference.TimeSlices, so the two arrays must stay parallel.
				AIController.ScheduleInteractionObjectSet.TimeSliceInteractionObject interactionObject = m_aiController.ScheduleInteractionObjects.InteractionObjects[currentTimeSliceIndex];
				// The weather flag follows whichever slice is active every frame.
				UpdateCanReactToWeather( interactionObject.ReactToWeather );

				// A new target is queued only when it differs from both the current desired and
				// the already queued object, which stops the same slice from re-queueing each
				// frame.
				if (interactionObject.InteractionObjectGuid != Guid.Empty && 
					interactionObject.InteractionObjectGuid != m_desiredDestinationNode.Guid &&
                    interactionObject.InteractionObjectGuid != m_queuedDestinationGuid )
				{
                    m_queuedDestinationGuid = interactionObject.InteractionObjectGuid;
					float minutesPerHour = WorldTime.Instance.MinutesPerHour;
					float secondsPerMinute = WorldTime.Instance.SecondsPerMinute;
					// The delay is a random fraction of the slice's StartTransitionDelay,
					// converted through minutes and seconds. E.g. random 0.4, delay 0.5, 60 and 60
					// gives 0.4 × 0.5 × 3600 = 720.
					m_waitTimer = OEIRandom.FloatValue() * interactionObject.StartTransitionDelay * minutesPerHour * secondsPerMinute; 
					// HandleNewPathStart reads this index to find the origin object, so it must be
					// valid before the queued destination is promoted.
					if ( m_previousTimeSliceIndex == InvalidTimeSliceIndex )
					{
						m_previousTimeSliceIndex = GetPreviousTimeSliceIndex( currentTimeSliceIndex );
					}
				}
            }
		}

		public void ClearQueuedPatrolPoint()
		{
			m_queuedPatrolPoint = null;
		}

		public void ClearIsOnDestination()
		{
			m_isOnDestination = false;
		}

		public void AdvanceOwnerPosition( bool placeAIOnPath )
		{
            // Public entry for fast-forwarding. placeAIOnPath also moves the transform when the
            // owner is active.
            AdvanceSchedule( placeAIOnPath );
		}

		public void PlaceAIOnSchedulePath()
		{
			// With no schedule objects there is nothing to place the AI on, so the transform is
			// left as it is.
			if( !HasInteractionObjects() )
			{
				return;
			}


			m_isOnDestination = false;

			// If the start object is not loaded, only the patrol placement below can move the AI.
			GameObject startObject = m_startPointNode.ObjectToPathTo;
            GameObject endObject = m_currentDestinationNode.ObjectToPathTo;
			if ( startObject )
			{
				Vector3 semiFinalPosition = startObject.transform.position;
				Vector3 semiFinalForward = startObject.transform.forward;
				// Default result: standing on the start object, facing its forward.
				m_isOnDestination = true;
                if (endObject != null)
				{
					// Shared preallocated path and corner buffers, so their contents are only
					// valid until the next navmesh query.
					NavMeshPath path = NavMeshUtility.PreallocatedNavMeshPath;
					if( m_aiController.Mover.NavMeshCalculatePath( startObject.transform.position, endObject.transform.position, path ) )
					{
						if( path.status == NavMeshPathStatus.PathComplete )
						{
							float totalPathDistence = 0.0f;
							Vector3[] corners = NavMeshUtility.s_corners;
							int cornersSize = path.GetCornersNonAlloc( corners );
							// Summed over consecutive corners in 2D, matching the distance the
							// arrival checks use.
							for( int i = 0; i < cornersSize - 1; ++i )
							{
								totalPathDistence += Onyx.Math.Distance2D( corners[i], corners[i + 1] );
							}
							// Elapsed leg time times walk speed gives the distance already walked
							// along this leg.
							float currentDistence = m_currentTravelTimeBetweenObjects * GetEstimatedWalkSpeed();
							if( currentDistence < totalPathDistence )
							{
								float runningTotalDistence = 0.0f;
								for( int i = 0; i < cornersSize - 1; ++i )
								{
									float idistence = Onyx.Math.Distance2D( corners[i], corners[i + 1] );
									// Finds the corner segment containing the walked distance and
									// interpolates inside it. E.g. corners 4 and 6 units apart
									// with 6 walked: the first segment ends at 4, and t = (6 − 4)
									// / 6 ≈ 0.33 into the second.
									if( runningTotalDistence + idistence >= currentDistence)
									{
										float t = ( currentDistence - runningTotalDistence ) / idistence;
										semiFinalPosition = Vector3.Lerp( corners[i], corners[i + 1], t );
										semiFinalForward = ( corners[i + 1] - corners[i] ).normalized;
										m_isOnDestination = false;
										break;
									}
									runningTotalDistence += idistence;
								}
							}
							else
							{
								// The walked distance covers the whole path, so the AI stands on
								// the end object.
								semiFinalPosition = endObject.transform.position;
								semiFinalForward = endObject.transform.forward;
								m_isOnDestination = true;
							}
						}
					}
					else
					{
						// When no path can be calculated, designers are warned about whichever
						// endpoint lies off the navmesh, and the AI stays on the start object.
						if( !NavMeshUtility.IsPositionOnNavMesh( startObject.transform.position, m_aiController.Mover.NavMeshAreaMask, 0.001f ) )
						{
							UIDebug.LogOnScreenWarning( "Schedule interaction point \"" + startObject.name + "\" is not on the NavMesh!", startObject, UIDebug.Department.Design, 15.0f );
						}
						if( !NavMeshUtility.IsPositionOnNavMesh( endObject.transform.position, m_aiController.Mover.NavMeshAreaMask, 0.001f ) )
						{
							UIDebug.LogOnScreenWarning( "Schedule interaction point \"" + endObject.name + "\" is not on the NavMesh!", endObject, UIDebug.Department.Design, 15.0f );
						}
					}
				}

				// Applied even when the path was incomplete, in which case this is the start
				// object's pose.
				m_aiController.transform.position = semiFinalPosition;
				m_aiController.transform.forward = semiFinalForward;
			}

			// May override the position just set, when the AI is already at its final destination
			// and that object leads to a waypoint patrol.
			HandlePatrolSchedulePlacement();
			
			// This should always be at the AIs current position, since each method above this line repositions the AI on the schedule
			m_aiController.RecordRetreatPosition( m_aiController.transform.position );
		}

		public string GetDebugText()
		{
			// Builds a multi-line status text: the destination, then either the time spent there
			// or the distance on the current leg and the remaining node chain.
			string debugText = string.Empty;
			bool isPathing = m_currentDestinationNode.Guid != Guid.Empty;

			debugText = m_aiController.name + "\n\n";
			debugText += "STATUS: " + ( !isPathing ? "AT DESTINATION" : "PATHING" ) + "\n\n";

			debugText += "Final Destination: " + GetNodeDebugText( m_desiredDestinationNode.Guid ) + "\n";
			if( !isPathing )
			{
				debugText += "Time at Destination: " + m_currentTimeAtDestination.ToString() + "\n";
			}
			else
			{
                debugText += "Distance (Traveled / To Next Node): " + GetEstimatedDistanceTraveledInCurrentLeg().ToString() + "/" + m_distanceBetweenNextPathObject.ToString() + "\n\n";
                debugText += "Remaining Path:\n";
				debugText += "----------------\n";
				Guid currentNode = m_startPointNode.Guid;
				Guid desiredNode = m_desiredDestinationNode.Guid;
				// Walks the remaining route with ZoneManager's next-path query. Without a
				// ZoneManager it jumps straight to the destination, and it stops early on an empty
				// node.
				while( currentNode != desiredNode )
				{
                    if (currentNode != Guid.Empty)
                    {
                        debugText += GetNodeDebugText(currentNode) + "\n";
                    }
                    else
                    {
                        break;
                    }
                    currentNode = ZoneManager.Instance ? ZoneManager.Instance.GetNextPathObject(currentNode, desiredNode) : desiredNode;

				}
				debugText += GetNodeDebugText( desiredNode ) + "\n";
			}

			return debugText;
		}

		public bool CanReactToWeather
		{
			get { return m_canReactToWeather; }
		}

		public AIController.WeatherReactionType WeatherReactionType
		{
			get { return m_weatherReactionType; }
		}

		/// <summary>
		/// Stores the new reaction and restarts the default behavior only when the active
		/// FollowScheduleState actually needs to switch: seek cover when allowed and not yet
		/// reacting, or leave cover while reacting.
		/// </summary>
		public void ReactToWeather( AIController.WeatherReactionType weatherReactionType )
		{
			// Early exit for non-scheduled AIs and ones with no schedule
			if( m_aiController.AIBehavior != AIBehaviorManager.DefaultAIBehaviorType.Schedule ||
				!HasInteractionObjects() )
			{
				return;
			}

			// The previous value lets an unchanged reaction skip the behavior restart.
			AIController.WeatherReactionType oldReaction = m_weatherReactionType;
			m_weatherReactionType = weatherReactionType;

			// If schedule AIs are currently following their schedule, re-initialize their behavior stack to react to new weather
			if( m_aiController.IsExecutingDefaultBehavior && m_weatherReactionType != oldReaction )
			{
				var followScheduleState = m_aiController.BehaviorStack.CurrentBehavior.CurrentState as Game.AI.FollowScheduleState;
				if( followScheduleState != null )
				{
					bool isFollowScheduleStateReactingToWeather = followScheduleState.IsReactingToWeather;
					if(	( m_canReactToWeather && m_weatherReactionType == AIController.WeatherReactionType.SeekCover && !isFollowScheduleStateReactingToWeather ) ||
						( m_weatherReactionType == AIController.WeatherReactionType.LeaveCover && isFollowScheduleStateReactingToWeather ) )
					{
						m_aiController.ReInitializeDefaultBehavior();
					}
				}
			}
		}

		/// <summary>
		/// Called every frame with the active slice's flag, but acts only when the flag flips.
		/// </summary>
		private void UpdateCanReactToWeather( bool canReactToWeather )
		{
			bool oldCanReactToWeather = m_canReactToWeather;
			m_canReactToWeather = canReactToWeather;
			if( m_canReactToWeather != oldCanReactToWeather )
			{
				// If we just changed our "can react" status, clear our weather reaction type, but push new reaction
				m_weatherReactionType = AIController.WeatherReactionType.None;
				// Bad weather with the flag newly on gives SeekCover, and with it newly off gives
				// LeaveCover. Calm weather gives LeaveCover only when the flag turned off.
				if( WeatherManager.Instance.IsCurrentConditionTreacherous )
				{
					if( oldCanReactToWeather )
					{
						ReactToWeather( AIController.WeatherReactionType.LeaveCover );
					}
					else
					{
						ReactToWeather( AIController.WeatherReactionType.SeekCover );
					}
				}
				else if( oldCanReactToWeather )
				{
					ReactToWeather( AIController.WeatherReactionType.LeaveCover );
				}
			}
		}

		/// <summary>
		/// Formats a node as "(map) name" when zoned. For unloaded objects it falls back to the
		/// name ZoneManager stores, or without zones to the raw guid.
		/// </summary>
		private static string GetNodeDebugText( Guid guid )
		{
			var nodeObject = InstanceID.GetObjectByID( guid );
			if( ZoneManager.Instance )
			{
				return "(" + ZoneManager.Instance.GetMapOfPathObject( guid ).ToString() + ") " + ( !nodeObject ? ZoneManager.Instance.GetNameOfPathObject( guid ) : nodeObject.name );
			}
			else
			{
				return !nodeObject ? guid.ToString() : nodeObject.name;
			}
		}

		private bool ShouldUpdate()
		{
			if ( GameState.IsLoading || GameState.Paused )
			{
				return false;
			}
			
			// This is an optimization for zoned objects to avoid instantiating each and every schedule AI character that is created
			if ( !m_aiController.gameObject.activeInHierarchy && !ZoneManaged )
			{
				return false;
			}

			if ( ConversationManager.Instance.IsConversationOrSIRunning() )
			{
				return false;
			}

			if ( m_aiController )
			{
				if ( m_aiController.IsFighting )
				{
					return false;
				}

				// Scripted behaviors and party members are driven elsewhere, so the schedule
				// pauses for them.
				if ( m_aiController.ScriptedBehavior != Game.GameData.ScriptedBehaviorType.None || m_aiController.PartyMember != null )
				{
					return false;
				}

				if ( m_aiController.Health != null && m_aiController.Health.IsDead )
				{
					return false;
				}
			}

			return true;
		}

		private bool HasArrivedToNextNode()
		{
            // A loaded AI arrives by real position. Otherwise, including when the destination
            // object is not loaded, arrival is judged from estimated distance walked.
            if (m_aiController.gameObject.activeInHierarchy && CurrentDestinationObject && m_aiController)
            {
				float distanceSquared = Onyx.Math.Distance2DSquared( CurrentDestinationObject.transform.position, m_aiController.transform.position );
				// Squared 2D distance, so 0.75 is a radius of about 0.87 units.
				if (distanceSquared <= 0.75f)   //default to high value, can probably lower this as needed to get AI to be more precise if needed
                {
                    return true;
                }
            }
            else
			{
				// These objects are not loaded into instance dictionary, so perform sleeper logic to check time travelled between legs needed
				if( GetEstimatedDistanceTraveledInCurrentLeg() >= m_distanceBetweenNextPathObject )
				{
					return true;
				}
			}

			return false;
		}

        private float GetEstimatedDistanceTraveledInCurrentLeg()
        {
			// E.g. 4 seconds of leg time at a walk speed of 2 gives 8 units.
			return m_currentTravelTimeBetweenObjects * GetEstimatedWalkSpeed();
        }

		private float GetEstimatedWalkSpeed()
		{
			// For AI with no mover component (e.g. boulders), use schedule walkspeed as estimated walkspeed
			return m_mover ? m_mover.GetWalkSpeed() : GlobalGameSettingsGameData.Instance.AIScheduleFastForwardPositionMovementSpeed;
		}

		/// <summary>
		/// For zoned AIs the distance comes from ZoneManager for the start and current-destination
		/// nodes held in the fields. Otherwise it is measured along the navmesh between the two
		/// loaded objects.
		/// </summary>
		private float GetDistanceBetweenNodes( Guid node1, Guid node2 )
		{
			float distance = 0.0f;

            if (ZoneManaged)
            {
                distance = ZoneManager.Instance.GetDistanceBetween(m_startPointNode.Guid, m_currentDestinationNode.Guid);
            }
            else
			{
                GameObject node1Object = InstanceID.GetObjectByID( node1 );
                GameObject node2Object = InstanceID.GetObjectByID( node2 );
                // Returns 0 when either object is not loaded, and also when the path fails or is
                // incomplete, because distance stays at its initial value.
                if( !node1Object || !node2Object )
				{
					return 0.0f;
				}

				var path = NavMeshUtility.PreallocatedNavMeshPath;
                if( m_aiController.Mover.NavMeshCalculatePath( node1Object.transform.position, node2Object.transform.position, path ) &&
					path.status == NavMeshPathStatus.PathComplete )
				{
					var corners = NavMeshUtility.s_corners;
					int pathSize = path.GetCornersNonAlloc( corners );
					for( int i = 0; i < pathSize - 1; ++i )
					{
						distance += Onyx.Math.Distance2D( corners[i], corners[i + 1] );
					}
				}
            }

            return distance;
        }
		
        /// <summary>
        /// Starts travel toward a new desired object: the origin is the previous slice's object,
        /// the leg state is reset, and the first leg is chosen. parentObjectToProperScene controls
        /// whether the AI is moved into the origin's zone map.
        /// </summary>
        private void HandleNewPathStart( Guid desiredInteractionObjectGuid, bool parentObjectToProperScene )
		{
			// Set the desired destination node
            m_desiredDestinationNode.Guid = desiredInteractionObjectGuid;

			// During sleeper "fast forward", this should never be negative one, since we use the current time index when this method is being called
			// During the update loop, this should never be negative one, since we use the previous valid time slice index when this method is being called
			int currentTimeSliceIndex = GetCurrentTimeSliceIndex();
			if ( m_previousTimeSliceIndex == InvalidTimeSliceIndex )
			{
				m_previousTimeSliceIndex = GetPreviousTimeSliceIndex( currentTimeSliceIndex );
			}

            AIController.ScheduleInteractionObjectSet.TimeSliceInteractionObject interactionObject = m_aiController.ScheduleInteractionObjects.InteractionObjects[m_previousTimeSliceIndex];
			// A previous slice without an object keeps whatever start node was already set.
			if (interactionObject.InteractionObjectGuid != Guid.Empty)
			{
                m_startPointNode.Guid = interactionObject.InteractionObjectGuid;
			}
			
			// Clearing the current destination means the AI counts as at its destination unless a
			// leg is set below.
			m_currentTravelTimeBetweenObjects = 0.0f;
            m_currentDestinationNode.Guid = Guid.Empty;

            // The AI is starting on their final destination for this timeslice, but we still setup the path for future nodes
            // as if they are traversing it as well, in case they start coming into loaded countries
            if (m_startPointNode.Guid == m_desiredDestinationNode.Guid || m_startPointNode.Guid == Guid.Empty)
            {
                // Starting on the destination or with no start node: zoned AIs snap to the path
                // node closest to their current position in their scene, so travel can begin from
                // where they actually are.
                if(ZoneManaged)
                {
                    m_startPointNode.Guid = ZoneManager.Instance.GetClosestPathNode( RootObjectContainer.GetCurrentScene( m_aiController.gameObject ), m_aiController.transform.position, m_desiredDestinationNode.Guid );
			}
			}
			
			// Setup the rest of the path
            if (m_startPointNode.Guid != m_desiredDestinationNode.Guid)
			{
                // Zoned AIs travel node by node through ZoneManager's graph, one leg at a time.
                if (ZoneManaged)
                {
                    m_currentDestinationNode.Guid = ZoneManager.Instance.GetNextPathObject(m_startPointNode.Guid, m_desiredDestinationNode.Guid);
                    m_distanceBetweenNextPathObject = GetDistanceBetweenNodes( m_startPointNode.Guid, m_currentDestinationNode.Guid );
                
                    if (parentObjectToProperScene)
                    {
                        // Puts the character in the map of its starting node, so it loads and
                        // unloads with that map.
                        ZoneManager.Instance.ParentGameObjectToZoneMap( m_aiController.gameObject, ZoneManager.Instance.GetMapOfPathObject(m_startPointNode.Guid));
                    }
                }
                else
				{
					// For non-zoned objects, simply travel the proper distance between our starting node and our desired target            
					m_currentDestinationNode.Guid = m_desiredDestinationNode.Guid;
                    // Non-zoned travel is a single leg straight to the destination, measured on
                    // the navmesh.
                    m_distanceBetweenNextPathObject = GetDistanceBetweenNodes(m_startPointNode.Guid, m_currentDestinationNode.Guid);
                }
            }

			// The current slice becomes the previous one, so the next transition starts from this
			// slice's object.
			m_previousTimeSliceIndex = currentTimeSliceIndex;
		}

        /// <summary>
        /// Advances to the next leg after reaching the current destination, recursing past
        /// zero-length legs with a depth limit of 5.
        /// </summary>
        private void HandleNextLegOfPath( bool parentObjectToProperScene, int recursiveDepth = 0)
        {
            if (recursiveDepth > 5)
            {
				UIDebug.LogOnScreenWarning("HandleNextLegOfPath infinite loop! Mover: " + GameUtilities.GetDebugName(m_mover) + ".", m_mover, UIDebug.Department.Programming, 10.0f);
				return;
            }

            // The reached node becomes the new start, and leg time restarts at zero.
            m_startPointNode.Guid = m_currentDestinationNode.Guid;
            m_currentTravelTimeBetweenObjects = 0.0f;
            m_currentDestinationNode.Guid = Guid.Empty;
            // Non-zoned paths have a single leg, so reaching it leaves the current destination
            // empty, which means arrived.
            if (ZoneManaged)
            {
                if (m_startPointNode.Guid != m_desiredDestinationNode.Guid)
                {
                    m_currentDestinationNode.Guid = ZoneManager.Instance.GetNextPathObject(m_startPointNode.Guid, m_desiredDestinationNode.Guid);
                    m_distanceBetweenNextPathObject = ZoneManager.Instance.GetDistanceBetween(m_startPointNode.Guid, m_currentDestinationNode.Guid);

                    // An empty next node means the zone graph has no route. The AI stops with no
                    // current leg and the warning is shown once.
                    if(m_currentDestinationNode.Guid == Guid.Empty)
                    {
                        UIDebug.LogOnceOnlyWarning("No valid AISchedule path found for timeslice on " + m_aiController.name + ". Please regenerate Zone Graph!", m_aiController, UIDebug.Department.Design, 10.0f);
                        return;
                    }
                }

				// A zero-length leg, e.g. two co-located nodes, is skipped at once by recursing.
				// The depth argument bounds the chain.
				if ( m_distanceBetweenNextPathObject <= 0.0f )
				{	
					HandleNextLegOfPath( parentObjectToProperScene, recursiveDepth + 1);
				}
				else
				{
					if (parentObjectToProperScene)
					{
						// Needs to occur each leg of the new path in case it eventually
						// transitions into the current scene (instead of the inner offscreen
						// scene)
						ZoneManager.Instance.ParentGameObjectToZoneMap(m_aiController.gameObject, ZoneManager.Instance.GetMapOfPathObject(m_startPointNode.Guid));
					}
				}
            }
        }

        /// <summary>
        /// Reconstructs where the AI should be now from the time elapsed since the previous slice
        /// ended, consuming whole legs and leaving the remainder as travel time or time at
        /// destination.
        /// </summary>
        private void CalculateCurrentSchedulePosition()
        {
            int currentTimeSliceIndex = GetCurrentTimeSliceIndex();
			if ( m_previousTimeSliceIndex == InvalidTimeSliceIndex )
			{
				m_previousTimeSliceIndex = GetPreviousTimeSliceIndex(currentTimeSliceIndex);
			}

			if ( currentTimeSliceIndex == InvalidTimeSliceIndex || m_previousTimeSliceIndex == InvalidTimeSliceIndex )
			{
				return;
			}

			GameDateTime currentTime = WorldTime.Instance.CurrentTime;
			float hours = currentTime.GetTimeAsHours();
			float previousTimeSliceEnd = m_aiController.ScheduleReference.TimeSlices[m_previousTimeSliceIndex].EndTime;
			float timeElapsedSinceLastTimeSlice = 0.0f;
			// Wraps across midnight. E.g. previous slice ended at 22 and it is now 2 in a 24-hour
			// day: 2 + (24 − 22) = 4 hours.
			if( hours > previousTimeSliceEnd )
			{
				timeElapsedSinceLastTimeSlice = hours - previousTimeSliceEnd;
			}
			else
			{
				timeElapsedSinceLastTimeSlice = hours + ( WorldTime.Instance.HoursPerDay - previousTimeSliceEnd );
			}

			AIController.ScheduleInteractionObjectSet.TimeSliceInteractionObject currentInteractionObject = m_aiController.ScheduleInteractionObjects.InteractionObjects[currentTimeSliceIndex];
			if (currentInteractionObject.InteractionObjectGuid != Guid.Empty)
			{
                m_desiredDestinationNode.Guid = currentInteractionObject.InteractionObjectGuid;
			}

			float totalLegDistenceTime = 0.0f;
			// Converts elapsed game hours to the units used by leg time. E.g. 4 hours with 60
			// minutes, 60 seconds and a ratio of 24 gives 600.
			float timeRemainingInCurrentTimeSlice = timeElapsedSinceLastTimeSlice * WorldTime.Instance.MinutesPerHour * WorldTime.Instance.SecondsPerMinute / WorldTimeSettings.TimeComponent.GameToRealTimeRatio;

            if (m_desiredDestinationNode.Guid != Guid.Empty)
            {
                // Scene parenting is deferred until after the loop, so each intermediate leg does
                // not reparent the AI.
                HandleNewPathStart(m_desiredDestinationNode.Guid, false);
            }

			// Each loop consumes a whole leg while the remaining time covers its duration
			// (distance over walk speed). E.g. 600 remaining and legs of 200 and 500 at speed 1:
			// the first is consumed, and 400 is left on the second.
			while( m_startPointNode.Guid != m_desiredDestinationNode.Guid && m_desiredDestinationNode.Guid != Guid.Empty )
			{
                totalLegDistenceTime = m_distanceBetweenNextPathObject / GetEstimatedWalkSpeed();
				if (totalLegDistenceTime <= timeRemainingInCurrentTimeSlice)
				{
					timeRemainingInCurrentTimeSlice -= totalLegDistenceTime;
					HandleNextLegOfPath( false );
				}
				else
				{
					break;
				}
                if (m_currentDestinationNode.Guid == Guid.Empty)
                {
                    break;
                }
			}

            // Parent once, to the map of the last node reached.
            if (ZoneManaged && m_startPointNode.Guid != Guid.Empty)
            {
                ZoneManager.Instance.ParentGameObjectToZoneMap( m_aiController.gameObject, ZoneManager.Instance.GetMapOfPathObject(m_startPointNode.Guid) );
            }
			if( m_startPointNode.Guid == m_desiredDestinationNode.Guid )
			{
                // At the destination, the leftover time minus the stored leg distance's walking
                // time becomes time at destination, and travel time is set to that whole leg's
                // duration.
                m_currentTimeAtDestination = timeRemainingInCurrentTimeSlice - m_distanceBetweenNextPathObject / GetEstimatedWalkSpeed();
                m_currentTravelTimeBetweenObjects = m_distanceBetweenNextPathObject / GetEstimatedWalkSpeed(); 
			}
			else
			{
				m_currentTimeAtDestination = 0.0f;
				// Still en route: the leftover time becomes progress along the current leg, which
				// PlaceAIOnSchedulePath turns into a position.
				m_currentTravelTimeBetweenObjects = timeRemainingInCurrentTimeSlice;
			}
		}

		// This needs to be called BEFORE the patrol index gets recalculated (via GetPathCurrentPathIndex), otherwise we would be working off the wrong path to calculate
		// our next positiion. Additionally, this assumes that the AI has been properly position via PlaceAIOnSchedulePath prior to calling this method
		private void HandlePatrolSchedulePlacement()
		{
			// Cleared first, so the queued point is null unless a patrol placement below sets it.
			m_queuedPatrolPoint = null;
			if( m_startPointNode.Guid != m_desiredDestinationNode.Guid )
			{
				return;
			}

			// Only a destination object with an IWaypoint component supplies a patrol start.
			var iWaypoint = DesiredDestinationObject ? DesiredDestinationObject.GetComponent( typeof( IWaypoint ) ) as IWaypoint : null;
			Waypoint waypoint = iWaypoint != null ? iWaypoint.GetWaypoint() : null;
			if( waypoint == null )
			{
				return;
			}

			Vector3 targetPosition = waypoint.transform.position;
			Vector3 targetForward = waypoint.transform.forward;
			m_isOnDestination = true;
			if( waypoint.NextWaypoint != null && Onyx.Math.Distance2DSquared( waypoint.transform.position, targetPosition ) < 0.01f )
			{
				bool loopingPatrol = false;
				float totalPathLength = 0.0f;
				float totalPauseTime = 0.0f;
				// Static scratch lists shared by every schedule, rebuilt on each call.
				s_patrolPath.Clear();
				s_patrolPathSegments.Clear();

				// Follows NextWaypoint links. It stops when a waypoint repeats (a looping patrol)
				// or when a segment has no complete navmesh path.
				while( waypoint.NextWaypoint != null )
				{
					if( s_patrolPath.Contains( waypoint ) )
					{
						loopingPatrol = true;
						break;
					}

					float totalSegmentLength = 0.0f;
					var path = NavMeshUtility.PreallocatedNavMeshPath;
					if( m_aiController.Mover.NavMeshCalculatePath( waypoint.transform.position, waypoint.NextWaypoint.transform.position, path ) )
					{
						if( path.status == NavMeshPathStatus.PathComplete )
						{
							var corners = NavMeshUtility.s_corners;
							int cornersSize = path.GetCornersNonAlloc( corners );
							for( int i = 0; i < cornersSize - 1; ++i )
							{
								totalSegmentLength += Onyx.Math.Distance2D( corners[i], corners[i + 1] );
							}
						}
						else
						{
							break;
						}
					}
					else
					{ break; }

					s_patrolPath.Add( waypoint );
					totalPathLength += totalSegmentLength;
					totalPauseTime += waypoint.PauseTime;
					// Each segment pairs a waypoint's pause with the walk from it to its
					// successor.
					s_patrolPathSegments.Add( new PathSegment( waypoint.PauseTime, path.corners, totalSegmentLength ) );
					waypoint = waypoint.NextWaypoint;
				}
				// For a patrol that ends, the final waypoint is added with an empty segment so its
				// pause still counts.
				if( waypoint != null && !s_patrolPath.Contains( waypoint ) )
				{
					s_patrolPath.Add( waypoint );
					totalPauseTime += waypoint.PauseTime;
					s_patrolPathSegments.Add( new PathSegment( waypoint.PauseTime, new Vector3[0], 0.0f ) );
				}

				float estimatedWalkSpeed = GetEstimatedWalkSpeed();
				float timeAtLocation = m_currentTimeAtDestination;
				// E.g. pauses of 5 and 5 plus 20 units at speed 2 give 10 + 10 = 20.
				float totalPathTime = totalPauseTime + totalPathLength / estimatedWalkSpeed;
				// A non-looping patrol that has already run its full length leaves the AI parked
				// at the last waypoint.
				if( timeAtLocation > totalPathTime && !loopingPatrol )
				{
					m_queuedPatrolPoint = s_patrolPath[s_patrolPath.Count - 1];
					targetPosition = m_queuedPatrolPoint.transform.position;
					targetForward = m_queuedPatrolPoint.transform.forward;
					m_isOnDestination = true;
				}
				else if( totalPathTime > 0 )
				{
					if( timeAtLocation > totalPathTime )
					{
						// A looping patrol wraps. E.g. 45 in a 20-long cycle becomes 5.
						timeAtLocation %= totalPathTime;
					}

					int index = 0;
					float currentTimeAtLocation = 0.0f;
					// Sums each segment's pause and walking time until the running total reaches
					// timeAtLocation. index ends on the segment containing that moment.
					for( int i = 0; i < s_patrolPathSegments.Count; ++i )
					{
						float totalSegmentTime = s_patrolPathSegments[i].PauseTime + s_patrolPathSegments[i].Length / estimatedWalkSpeed;
						if( currentTimeAtLocation + totalSegmentTime >= timeAtLocation )
						{
							break;
						}
						else
						{
							currentTimeAtLocation += totalSegmentTime;
						}
						++index;
					}

					var currentSegment = s_patrolPathSegments[index];
					// Within the segment's pause, the AI stands at that segment's waypoint.
					if( currentTimeAtLocation + currentSegment.PauseTime >= timeAtLocation	)
					{
						m_queuedPatrolPoint = s_patrolPath[index];
						targetPosition = m_queuedPatrolPoint.transform.position;
						targetForward = m_queuedPatrolPoint.transform.forward;
						m_isOnDestination = true;
					}
					else
					{
						// Past the pause, the AI is walking. E.g. pause 5, segment start 0, time 8
						// at speed 2: 3 × 2 = 6 units along the corners.
						float remainingTimeAtLocation = timeAtLocation - ( currentTimeAtLocation + currentSegment.PauseTime );
						float distanceTraveled = estimatedWalkSpeed * remainingTimeAtLocation;

						float currentDistance = 0.0f;
						bool found = false;
						for( int i = 0; i < currentSegment.Corners.Length - 1; ++i )
						{
							float distanceBetween = Onyx.Math.Distance2D( currentSegment.Corners[i], currentSegment.Corners[i + 1] );
							if( currentDistance + distanceBetween >= distanceTraveled )
							{
								float t = ( distanceTraveled - currentDistance ) / distanceBetween;
								targetPosition = Vector3.Lerp( currentSegment.Corners[i], currentSegment.Corners[i + 1], t );
								targetForward = ( currentSegment.Corners[i + 1] - currentSegment.Corners[i] ).normalized;
								m_isOnDestination = false;
								found = true;
								break;
							}
							currentDistance += distanceBetween;
						}

						if( found )
						{
							// While walking, the AI heads to the following waypoint, wrapping to
							// the first for loops.
							m_queuedPatrolPoint = s_patrolPath[( index + 1 ) % s_patrolPath.Count];
						}
						else
						{
							// Walked distance beyond the segment's corners: the AI falls back to
							// standing at the segment's waypoint.
							UIDebug.LogOnScreenWarning( "Error computing AI patrol fast-forward destination.", UIDebug.Department.Programming, 10.0f );
							m_queuedPatrolPoint = s_patrolPath[index];
							targetPosition = m_queuedPatrolPoint.transform.position;
							targetForward = m_queuedPatrolPoint.transform.forward;
							m_isOnDestination = false;
						}
					}
				}
			}

			m_aiController.transform.position = targetPosition;
			m_aiController.transform.forward = targetForward;
		}

        private void AdvanceSchedule(bool placeAIOnPath)
        {
			// Dead, scripted and party-member AIs keep their current state and are not
			// fast-forwarded.
			if( m_aiController == null || ( m_aiController.Health && m_aiController.Health.IsDead ) ||
				m_aiController.ScriptedBehavior != Game.GameData.ScriptedBehaviorType.None || m_aiController.PartyMember != null)
			{
				return;
			}

			// World time is not yet set, so there is no time to compute a schedule position from.
			if ( WorldTime.Instance.CurrentTime == GameDateTime.Empty )
			{
				return;
			}

            if(!HasInteractionObjects())
            {
                return;
            }

            CalculateCurrentSchedulePosition();
			// Only an active owner is moved. Re-initializing its default behavior then resumes it
			// from the new position.
			if( placeAIOnPath && m_aiController.gameObject.activeInHierarchy )
			{
				PlaceAIOnSchedulePath();
				m_aiController.ReInitializeDefaultBehavior();
			}
		}

        /// <summary>
        /// True when any slice has a non-empty object guid. Slice conditionals are not evaluated
        /// here.
        /// </summary>
        private bool HasInteractionObjects()
        {
            if (m_aiController != null && !m_aiController.ScheduleReference.IsEmpty() && m_aiController.ScheduleReference.TimeSlices != null)
            {
                for (int i = 0; i < m_aiController.ScheduleReference.TimeSlices.Length; i++)
                {
                    if (m_aiController.ScheduleInteractionObjects.InteractionObjects[i] != null && m_aiController.ScheduleInteractionObjects.InteractionObjects[i].InteractionObjectGuid != Guid.Empty)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first slice in array order whose hour range contains the time, bounds
        /// inclusive, and whose conditional passes. When start ≥ end the slice wraps midnight (22
        /// to 6 matches 23 and 3), and start equal to end matches every hour.
        /// </summary>
        private int GetTimeSliceIndex( float timeAsHours )
		{
			for( int i = 0; i < m_aiController.ScheduleReference.TimeSlices.Length; ++i )
			{
                TimeSliceStructure timeSlice = m_aiController.ScheduleReference.TimeSlices[i];
				if( timeSlice.StartTime < timeSlice.EndTime )
				{
					if( timeAsHours < timeSlice.StartTime || timeAsHours > timeSlice.EndTime )
					{
						continue;
					}
				}
				else
				{
					if( !( timeAsHours >= timeSlice.StartTime || timeAsHours <= timeSlice.EndTime ) )
					{
						continue;
					}
				}

				if( timeSlice.Conditional != null && timeSlice.Conditional.Components.Count > 0 )
				{
					if( !ScriptManager.EvaluateExpression(timeSlice.Conditional, m_aiController.gameObject) )
					{
						continue;
					}
				}
				
                return i;
			}

			return InvalidTimeSliceIndex;
		}

        private int GetCurrentTimeSliceIndex()
		{
            // An empty slot at the current slice falls back to the previous slice that has an
            // object, so the AI keeps the last assigned spot.
            int currentTimeSliceIndex = GetTimeSliceIndex(WorldTime.Instance.CurrentTime.GetTimeAsHours());

			if (currentTimeSliceIndex == InvalidTimeSliceIndex)
			{
				return currentTimeSliceIndex;
			}

			if( m_aiController.ScheduleInteractionObjects.InteractionObjects[currentTimeSliceIndex].InteractionObjectGuid == Guid.Empty )
			{
				currentTimeSliceIndex = GetPreviousTimeSliceIndex( currentTimeSliceIndex );
			}
            return currentTimeSliceIndex;
		}

        /// <summary>
        /// Finds the slice whose end time comes just before the current slice's, among the other
        /// slices that pass their conditionals and have objects. Returns the current index when
        /// there are none.
        /// </summary>
        private int GetPreviousTimeSliceIndex(int currentTimeSliceIndex)
        {
            if( currentTimeSliceIndex == InvalidTimeSliceIndex )
			{
				return InvalidTimeSliceIndex;
			}
            TimeSliceStructure currentTimeSlice = m_aiController.ScheduleReference.TimeSlices[currentTimeSliceIndex];

            var previousTimeSlices = new List<TimeSliceStructure>();
            
            // Perform a list-sort on the TimeSlices
            for( int i = 0; i < m_aiController.ScheduleReference.TimeSlices.Length; ++i )
            {
                if( i == currentTimeSliceIndex )
                {
                    continue;
                }

                TimeSliceStructure timeSlice = m_aiController.ScheduleReference.TimeSlices[i];

                if( timeSlice.Conditional != null && timeSlice.Conditional.Components.Count > 0 )
                {
                    if( !ScriptManager.EvaluateExpression(timeSlice.Conditional, m_aiController.gameObject) )
                    {
                        continue;
                    }
                }
                if( m_aiController.ScheduleInteractionObjects.InteractionObjects[i].InteractionObjectGuid == Guid.Empty )
                {
                    continue;
                }

                previousTimeSlices.Add(timeSlice);
            }

            // Sorted by unwrapped end time, so each candidate can be compared to the current slice
            // in that order.
            previousTimeSlices.Sort(CompareTimeSlice);
            // Defaults to the latest-ending candidate, which wraps around the day. E.g. slices
            // 6–12, 12–18, 18–6 with current 6–12: both others end later, so 18–6 is chosen.
            int previousIndex = previousTimeSlices.Count - 1;
            for (int i = 0; i < previousTimeSlices.Count; i++)
            {
                int currentIndex = i; // i
                int nextIndex = (i + 1) % previousTimeSlices.Count; // i + 1

                int shiftToendTime1 = CompareTimeSlice(previousTimeSlices[currentIndex], currentTimeSlice);
                int shiftToendTime2 = CompareTimeSlice(previousTimeSlices[nextIndex], currentTimeSlice);

                // A switch from ending before the current slice (−1) to ending after it (1) marks
                // the candidate just before. E.g. current 12–18 with candidates 6–12 and 18–6 (end
                // 30) picks 6–12.
                if ( shiftToendTime1 < shiftToendTime2 )
                {
                    previousIndex = currentIndex;
                }
            }

            // Find index of that time slice
            if (previousIndex != InvalidTimeSliceIndex)
            {
				for( int i = 0; i < m_aiController.ScheduleReference.TimeSlices.Length; ++i )
				{
					// Maps the chosen slice back to its array index by reference.
					if( m_aiController.ScheduleReference.TimeSlices[i] == previousTimeSlices[previousIndex] )
					{
						return i;
					}
				}
            }

            return currentTimeSliceIndex;
        }

        /// <summary>
        /// Picks the object the AI should start from: the previous slice's object, otherwise
        /// searching backward through earlier slices and then wrapping down from the end. Only
        /// slices whose conditionals pass are used.
        /// </summary>
        private Guid GetStartingInteractionObjectGuid()
        {
            int currentTimeSliceIndex = GetCurrentTimeSliceIndex();
            if (m_previousTimeSliceIndex == InvalidTimeSliceIndex)
            {
                m_previousTimeSliceIndex = GetPreviousTimeSliceIndex(currentTimeSliceIndex);
            }
            if (m_previousTimeSliceIndex != InvalidTimeSliceIndex)
            {
                Guid guid = m_aiController.ScheduleInteractionObjects.InteractionObjects[m_previousTimeSliceIndex].InteractionObjectGuid;
                if (guid != Guid.Empty)
                {
                    return m_aiController.ScheduleInteractionObjects.InteractionObjects[m_previousTimeSliceIndex].InteractionObjectGuid;
                }
            }

            for (int i = m_previousTimeSliceIndex - 1; i >= 0; --i)
            {
                Guid guid = GetValidGuidFromIndex(i);
                if (guid != Guid.Empty)
                {
                    return guid;
                }
            }

            // With m_previousTimeSliceIndex at −1, the first loop is skipped and this one scans
            // every slice.
            for (int i = m_aiController.ScheduleReference.TimeSlices.Length - 1; i > m_previousTimeSliceIndex; --i)
            {
                Guid guid = GetValidGuidFromIndex(i);
                if (guid != Guid.Empty)
                {
                    return guid;
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Returns the slot's object only when the slice's conditional passes (an empty conditional
        /// always passes), otherwise Guid.Empty.
        /// </summary>
        private Guid GetValidGuidFromIndex( int index )
        {
            if( m_aiController.ScheduleInteractionObjects.InteractionObjects[index].InteractionObjectGuid != Guid.Empty )
            {
				TimeSliceStructure timeSlice = m_aiController.ScheduleReference.TimeSlices[index];
				if( timeSlice.Conditional != null && timeSlice.Conditional.Components.Count > 0 ) 
				{
					if( !ScriptManager.EvaluateExpression( timeSlice.Conditional, m_aiController.gameObject ) )
					{
						return Guid.Empty;
					}				
				}

				return m_aiController.ScheduleInteractionObjects.InteractionObjects[index].InteractionObjectGuid;
			}

			return Guid.Empty;
        }

		private GameObject GetStartingInteractionObject()
		{
            Guid guid = GetStartingInteractionObjectGuid();
            // The result is null when no start is found or the object is not loaded.
            return guid != Guid.Empty ? InstanceID.GetObjectByID(guid) : null;
		}

		private GameObject GetValidGameObjectFromIndex( int index )
		{
			Guid guid = GetValidGuidFromIndex(index);
            return guid != Guid.Empty ? InstanceID.GetObjectByID(guid) : null;
		}

		private void Clear()
		{
			// Leaves m_previousTimeSliceIndex, m_currentTimeAtDestination and the weather fields
			// unchanged.
			m_waitTimer = 0.0f;
			m_aiController = null;
			m_mover = null;
			m_isZoneManaged = false;
			m_queuedPatrolPoint = null;
			m_isOnDestination = false;

            m_startPointNode.Guid = Guid.Empty;
            m_currentDestinationNode.Guid = Guid.Empty;
            m_desiredDestinationNode.Guid = Guid.Empty;

            m_queuedDestinationGuid = Guid.Empty;

            m_currentTravelTimeBetweenObjects = 0.0f;
            m_distanceBetweenNextPathObject = 0.0f;
		}

		/// <summary>
		/// A guid with lazily cached lookups of its object and of the object to path to.
		/// </summary>
		private class PathNode
        {
			public Guid Guid
            {
                get { return m_guid; }
                set 
                { 
					// Changing the guid drops both caches, so the next read resolves the new
					// object.
					if( m_guid != value )
					{
						m_sourceGameObject = null;
						m_objectToPathTo = null;
					}

					m_guid = value; 
                }
            }

			public GameObject SourceObject
			{
                get
                {
                    // Unity's null check also re-resolves after the cached object is destroyed or
                    // unloaded.
                    if (!m_sourceGameObject)
                    {
                        m_sourceGameObject = InstanceID.GetObjectByID(Guid);
                    }
					return m_sourceGameObject;
                }
			}

			public GameObject ObjectToPathTo
			{
                get
                {
                    // Cached separately, because a scene transition redirects pathing to its first
                    // party interaction point.
                    if (!m_objectToPathTo)
                    {
                        m_objectToPathTo = SourceObject;
						if( m_objectToPathTo )
						{
							// If start or end point is a level transition (i.e. a door), then pass path inside level
							// NOTE: This code does NOT gracefully handle cases like levels touching two levels, each with separate doors
							var transition = m_objectToPathTo.GetComponent<SceneTransition>();
							if( transition )
							{
								m_objectToPathTo = transition.PartyInteractionPoints[0].gameObject;
							}
						}
                    }
					return m_objectToPathTo;
                }
			}

            public PathNode()
            {
                m_guid = Guid.Empty; 
            }

            GameObject m_sourceGameObject = null;
			GameObject m_objectToPathTo = null;
            Guid m_guid = Guid.Empty;
		}

		/// <summary>
		/// One patrol step: the pause at a waypoint, then the walk along Corners of total Length to
		/// the next waypoint.
		/// </summary>
		private struct PathSegment
		{
			public float PauseTime;
			public Vector3[] Corners;
			public float Length;

			public PathSegment( float pauseTime, Vector3[] corners, float length )
			{
				PauseTime = pauseTime;
				Corners = corners;
				Length = length;
			}
		}
		/// <summary>
		/// Shared scratch storage for HandlePatrolSchedulePlacement across all instances.
		/// </summary>
		private static List<Waypoint> s_patrolPath = new List<Waypoint>();
		private static List<PathSegment> s_patrolPathSegments = new List<PathSegment>();

        /// <summary>
        /// Last node reached. Legs are measured from here.
        /// </summary>
        private PathNode m_startPointNode = new PathNode();
        /// <summary>
        /// End of the leg in progress. Empty means the AI is at its destination.
        /// </summary>
        private PathNode m_currentDestinationNode = new PathNode();
        /// <summary>
        /// Final object for the current time slice.
        /// </summary>
        private PathNode m_desiredDestinationNode = new PathNode();

        /// <summary>
        /// The slice whose object is the origin of the current path. It is −1 until first computed.
        /// </summary>
        private int m_previousTimeSliceIndex = InvalidTimeSliceIndex;
        private AIController m_aiController;
		private Mover m_mover;
		private bool m_isZoneManaged;
		/// <summary>
		/// Remaining transition delay before a queued destination is promoted, counted down in
		/// game-clock units.
		/// </summary>
		private float m_waitTimer;
		private bool m_isOnDestination;
		private Waypoint m_queuedPatrolPoint;

        // temp timeslice interaction object
        private Guid m_queuedDestinationGuid = Guid.Empty;

        // Time traveled
        private float m_currentTravelTimeBetweenObjects;
        /// <summary>
        /// Time spent at the desired destination, driving patrol placement.
        /// </summary>
        private float m_currentTimeAtDestination;
        /// <summary>
        /// Length of the current leg, compared against estimated distance walked.
        /// </summary>
        private float m_distanceBetweenNextPathObject;

		/// <summary>
		/// The active slice's ReactToWeather flag, mirrored by UpdateCanReactToWeather.
		/// </summary>
		private bool m_canReactToWeather;
		private AIController.WeatherReactionType m_weatherReactionType;
    }
}
