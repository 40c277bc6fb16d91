using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Onyx;

namespace Game
{
	public class SoftSteering
	{
		private const float AvoidanceCastDistance = 4f;
		private const float AvoidanceCastDistanceSq = AvoidanceCastDistance * AvoidanceCastDistance;
		private const float NudgeDistance = 0.025f;
		private const int MaxTimers = 4;

		public Mover SoftObstacle { get { return this.m_softObstacle; } }

		private Mover m_mover;
		private HashSet<Mover> m_cooldownObjects = new HashSet<Mover>();
		private Mover m_softObstacle;
		private Mover m_closestObstacle;
		private CooldownTimer[] m_cooldownTimers;
		private Vector2 m_desiredHeading = Vector2.zero;
		private Mover.TurnDirection m_turnDirection;

		public SoftSteering()
		{
			m_cooldownTimers = new CooldownTimer[MaxTimers];
			for (int i = 0; i < MaxTimers; i++)
			{
				m_cooldownTimers[i] = new CooldownTimer();
			}
		}

		public void Initialize( Mover mover )
		{
			m_mover = mover;
		}

		public void DrawDebug()
		{
		}

		public Vector2 UpdateHeading( float dt, Vector2 desiredHeading )
		{
			m_desiredHeading = desiredHeading;

			UpdateTimers();

			if(!AllowSoftSteering())
			{
				Stop();
				return m_desiredHeading;
			}

			Mover obstacle = SteerAroundObstacles( dt );
			if(obstacle != m_softObstacle && m_softObstacle != null)
			{
				AddCooldownTimer( m_softObstacle );
			}
			m_softObstacle = obstacle;

			if(m_softObstacle != null && IsSteeringOffNavMesh( dt, m_desiredHeading ))
			{
				m_desiredHeading = desiredHeading;
				AddCooldownTimer( m_softObstacle );
			}

			return m_desiredHeading;
		}

		public void Stop()
		{
			m_softObstacle = null;
			m_closestObstacle = null;
		}

		private void AddCooldownTimer( Mover obstacle )
		{
			if(m_cooldownObjects.Contains(obstacle))
				return;

			for(int i = 0; i < MaxTimers; ++i)
			{
				CooldownTimer t = m_cooldownTimers[i];
				if(t.m_mover == null)
				{
					t.m_mover = obstacle;
					t.m_timer = 1.0f;
					m_cooldownObjects.Add(obstacle);
					break;
				}
			}
		}

		public void ResetCooldownTimers()
		{
			for( int i = 0; i < MaxTimers; ++i )
			{
				m_cooldownTimers[i].m_mover = null;
				m_cooldownTimers[i].m_timer = 0f;
			}
			m_cooldownObjects.Clear();
		}

		public void UpdateTimers()
		{
			for(int i = 0; i < MaxTimers; ++i )
			{
				CooldownTimer t = m_cooldownTimers[i];
				if(t.m_mover == null)
					continue;

				t.m_timer -= Time.deltaTime;
				if(t.m_timer < 0.0f)
				{
					m_cooldownObjects.Remove(t.m_mover);
					t.m_mover = null;
				}
			}
		}

		private Mover SteerAroundObstacles( float dt )
		{
			Transform xform = m_mover.transform;

			Vector2 heading = m_desiredHeading;
			Vector2 position = Math.ToVector2(xform.position);

			Mover closestObstacle = null;
			float closestDistance = float.MaxValue;
			Vector2 closestForward = Vector2.zero;
			Vector2 closestOffset = Vector2.zero;

			Vector2 end = Math.ToVector2(m_mover.NextCorner);
			Vector2 endOffset = end - position;
			float endDist = endOffset.magnitude;
			float closestMoversDist = float.MaxValue;

			RangeManager rangeManager = RangeManager.Instance;
			RangeManager.Data ranges = rangeManager.GetMoverRange( xform.position.x, AvoidanceCastDistance );
			for( int i = ranges.m_start; i < ranges.m_end; i++ )
			{
				Mover otherObstacle = rangeManager.GetMover( i );
				if(otherObstacle == null || otherObstacle == m_mover || !otherObstacle.IsPathingObstacle())
					continue;

				Transform otherXform = otherObstacle.transform;

				Vector2 otherPos = Math.ToVector2(otherXform.position);
				Vector2 otherDir = otherPos - position;
				Vector2 otherDirNorm = otherDir.normalized;
				float sqrDist = otherDir.sqrMagnitude;

				//Track closest mover for use with SpreadOut()
				if( sqrDist < closestMoversDist && otherObstacle.IsMoving && otherObstacle.SoftSteering.SoftObstacle != m_mover)
				{
					m_closestObstacle = otherObstacle;
					closestMoversDist = sqrDist;
				}

				//If this mover is already cooling down, ignore it.
				if(m_cooldownObjects.Contains(otherObstacle))
					continue;
				//If the mover is already using the other mover as a SoftSteer, ignore it.
				if(otherObstacle.SoftSteering.SoftObstacle == m_mover)
				{
					//Unless this is the player and the other mover is a non player unit.
					if(!IsPlayerSteerTeam(otherObstacle))
					{
						continue;
					}
					//Unless this is the second mover and they are both players
					if(IsPlayerSteerTeam(otherObstacle) && IsPlayerSteerTeam(m_mover))
					{
						continue;
					}
				}

				//Skip if this mover is too far away
				if(sqrDist > closestDistance)
					continue;

				float lookahead = endDist + otherObstacle.Radius;
				if(sqrDist > lookahead * lookahead)
					continue;

				//Skip if the target is inside the path i would create
				if(Math.Distance2DSquared( otherXform.position, m_mover.Goal ) < otherObstacle.Radius*otherObstacle.Radius)
					continue;

				//Skip this obstacle if moving away
				if(Vector2.Dot(otherDirNorm, heading) < 0.0f )
					continue;

				//Skip if not in the 'cylinder'
				float d = Vector2.Dot( heading, otherDir );
				Vector2 forward = position + (heading * d);
				Vector2 diff = otherPos - forward;

				float rad = m_mover.Radius;
				rad *= rad;
				if(diff.sqrMagnitude > rad-0.001f)
					continue;

				//Calculate how far into the cylinder we are for us to back away
				float diffMag = diff.sqrMagnitude;

				float newRad = Mathf.Sqrt( rad - diffMag );

				float distBack = d - newRad;

				closestOffset = position + heading * distBack;

				//Set the new target
				closestObstacle = otherObstacle;
				closestDistance = sqrDist;
				closestForward = otherDirNorm;
			}

			if(closestObstacle == null)
			{
				return null;
			}

			bool isNewObstacle = (closestObstacle != m_softObstacle);

			if(isNewObstacle)
			{
				m_turnDirection = CalculateTurnDirection( closestObstacle, position, heading );
			}

			if(m_turnDirection == Mover.TurnDirection.None)
				return null;

			Vector2 avoidDirection = Vector2.zero;

			if(m_turnDirection == Mover.TurnDirection.Left)
			{
				//Steer left: negative y, positive x
				avoidDirection = new Vector2(-closestForward.y, closestForward.x);
			}
			else
			{
				//Steer right: positive y, negative x
				avoidDirection = new Vector2(closestForward.y, -closestForward.x);
			}

			avoidDirection.Normalize();
			float r = m_mover.Radius;
			Vector2 actualTargetVector = closestOffset + avoidDirection * r;

			m_desiredHeading = actualTargetVector - position;
			m_desiredHeading.Normalize();

			return closestObstacle;
		}

		private bool IsRight( Vector2 forward, Vector2 offset )
		{
			return (-forward.x * offset.y + forward.y * offset.x) > 0.0f;
		}

		private Mover.TurnDirection CalculateTurnDirection( Mover obstacle, Vector2 patherPos, Vector2 heading )
		{
			Mover.TurnDirection newTurnDir = Mover.TurnDirection.Left;

			Vector2 patherDest = Math.ToVector2(m_mover.NextCorner);
			Vector2 toDest = patherDest - patherPos;

			Transform xform = obstacle.transform;

			Vector2 obstaclePos = Math.ToVector2(xform.position);
			Vector2 toObstacle = obstaclePos - patherPos;

			Vector2 dirToObstacle = toObstacle.normalized;
			Vector2 dirToDest = toDest.normalized;
			
			if(IsRight(dirToDest, dirToObstacle))
			{
				newTurnDir = Mover.TurnDirection.Left;
			}
			else
			{
				newTurnDir = Mover.TurnDirection.Right;
			}

			NavMeshHit hit;
			float patherRadius = m_mover.Radius;
			Vector2 otherDir = Vector2.zero;

			//We want to set the left and right normal depending on the current target direction,
			//1) Left normal = neg y, pos x
			//2) Right normal = pos y, neg x
			if(newTurnDir == Mover.TurnDirection.Left)
			{
				otherDir = new Vector2(-dirToObstacle.y, dirToObstacle.x);
			}
			else
			{
				otherDir = new Vector2(dirToObstacle.y, -dirToObstacle.x);
			}

			//EDGE CASE DETECTION
			//With the navmesh, agents can hide behind obstacles with little obvious clue as to which direction to steer - this is a common problem
			//with the PhysX and steering behaviours. (Examples: Pillar next to a wall, Corner of a pillar next to another pillar) In these cases, its obvious that we want to
			//pick a certain direction, but the described algorithm above always gives us the oposite answer.
			//To account for this, we find the closest edge between this mover and the other obstacle, see how long that edge is, and determine if we should
			//invert our existing answer. **We only do this check if the other obstacle is really close to us**
			//SIDE NOTE: If we are trying to do self: FindClosestEdge();, it won't work due to the SourceAreaMask being set to exlucde that particular area
			if(NavMeshUtility.FindClosestEdge(xform.position, out hit, obstacle))
			{
				//If the other pather is too close to us then.....
				float edgeDist = hit.distance;
				if(edgeDist < patherRadius)
				{
					Vector2 fwd = otherDir;
					Vector2 edgeNormal = Math.ToVector2(hit.normal);
					float dot = Vector2.Dot(edgeNormal, fwd);

					//Check if the more exact normal is not to the solid wall of the navmesh. 1.57 = 90 degrees
					if(dot < Mathf.Cos(1.5707964f))
					{
						if(newTurnDir == Mover.TurnDirection.Left)
						{
							newTurnDir = Mover.TurnDirection.Right;
						}
						else
						{
							newTurnDir = Mover.TurnDirection.Left;
						}
					}
				}
			}

			return newTurnDir;
		}

		public Vector3 SpreadOut(Vector3 targetPos)
		{
			if(m_closestObstacle != null)
			{
				Vector3 obstaclePos = m_closestObstacle.transform.position;
				float currDistSq = Math.Distance2DSquared(targetPos, obstaclePos);
				float radiSum = m_mover.Radius + m_closestObstacle.Radius;
				radiSum *= radiSum;
				if(currDistSq < radiSum)
				{
					Vector2 dir = Math.Subtract2D(targetPos, obstaclePos);
					if(dir.sqrMagnitude > float.Epsilon)
					{
						dir.Normalize();
					}
					else
					{
						dir = Vector2.right;
					}
					dir *= NudgeDistance;
					targetPos += Math.ToVector3(dir);
				}
			}
			return targetPos;
		}

		private bool IsSteeringOffNavMesh( float dt, Vector2 heading )
		{
			Transform xform = m_mover.transform;
			Vector2 curr = Math.ToVector2(xform.position);
			Vector2 next = Math.ToVector2(m_mover.NextCorner);
			Vector2 moveDir = (next - curr);
			moveDir.Normalize();
			if (Vector2.Dot(moveDir, heading) < 0.3f)
				return true;

			float speed = m_mover.DesiredSpeed * m_mover.SpeedModifier * m_mover.SteeringSpeedModifier;
			speed = Mathf.Max(0.0f, speed);
			float steerDistance = speed * dt;

			//Small amount so we don't accidently get locked into a 0 cast
			if(steerDistance < 0.2f)
				steerDistance = 0.2f;

			Vector3 end = xform.position + Math.ToVector3(heading) * steerDistance;

			Vector3 newPos = Vector3.zero;
			if( !NavMeshUtility.GetPositionOnNavMesh( end, m_mover, out newPos ) )
			{
				return true;
			}

			return false;
		}

		private bool IsPlayerSteerTeam( Mover pathingMover )
		{
			AIController ai = pathingMover.AIController;
			if (ai != null)
			{
				Faction faction = ai.Faction;
				if (faction != null)
				{
					if (faction.IsInPlayerFaction)
						return true;
				}
			}
			return false;
		}

		private bool AllowSoftSteering()
		{
			if( !m_mover.IsOnScreen(false) )
				return false;
			
			int i = m_mover.NextCornerIndex;
			NavMeshPathInfo path = m_mover.Path;
			if(path.CornersLink != null && i < path.CornersLink.Count)
			{
				bool link = path.CornersLink[i];
				if(link)
					return false;
			}

			return true;
		}

		private class CooldownTimer
		{
			public Mover m_mover;
			public float m_timer;
		}
	}
}
