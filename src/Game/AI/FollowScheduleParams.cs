/*
 * Remembers the waypoint reached partway through a patrol, and Reset clears it before resetting
 * the base.
 */
using Onyx;

namespace Game.AI
{
	public class FollowScheduleParams : AIParams
	{
		public Waypoint MidPatrolWaypoint;

		public FollowScheduleParams()
		{
			MidPatrolWaypoint = null;
		}

		public override void Reset()
		{
			MidPatrolWaypoint = null;
			base.Reset();
		}
	}
}
