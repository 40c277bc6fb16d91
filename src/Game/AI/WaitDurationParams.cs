/*
 * Holds a wait length and a waiting-to-move flag that the IsWaitingToMove override exposes. Reset
 * zeroes both, and the debug text shows each.
 */
using Onyx;

namespace Game.AI
{
	public class WaitDurationParams : AIParams
	{
		public float WaitDuration;
		public bool WaitingToMove;

		public WaitDurationParams()
		{
			WaitDuration = 0f;
			WaitingToMove = false;
		}

		public override bool IsWaitingToMove
		{
			get { return WaitingToMove; }
		}

		public override void Reset()
		{
			WaitDuration = 0f;
			WaitingToMove = false;
		}

		public override string GetDebugText()
		{
			return "Wait Duration - " + WaitDuration + "\nWaiting To Move - " + IsWaitingToMove;
		}
	}
}
