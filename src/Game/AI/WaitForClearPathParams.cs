/*
 * Describes why an AI is waiting for its path to clear: a blocking mover at a given distance, a
 * blocking door, or a list of obstacle movers. It also keeps two wait-to-check durations and a
 * maximum wait whose default of float.MaxValue sets no practical limit.
 */
using System.Collections.Generic;

using Game.GameData;
using Onyx;

using UnityEngine;

namespace Game.AI
{
	public class WaitForClearPathParams : AIParams
	{
		public Mover Blocker;
		public Door BlockingDoor;
		public float BlockerDistance;
		public float WaitToCheckDuration;
		public float WaitToCheckAngleDuration;
		public float MaxWaitDuration;
		public List<Mover> Obstacles = new List<Mover>();
		public string DebugMessage;

		public WaitForClearPathParams()
		{
			Blocker = null;
			BlockingDoor = null;
			BlockerDistance = 0f;
			Obstacles.Clear();
			WaitToCheckDuration = 0f;
			WaitToCheckAngleDuration = 0f;
			MaxWaitDuration = float.MaxValue;
		}

		public override void Reset()
		{
			Blocker = null;
			BlockingDoor = null;
			BlockerDistance = 0f;
			Obstacles.Clear();
			WaitToCheckDuration = 0f;
			WaitToCheckAngleDuration = 0f;
			MaxWaitDuration = float.MaxValue;
		}

		public override string GetDebugText()
		{
			// The debug text reports one cause in priority order: the blocker, then the door, then
			// the obstacles.
			string debugText = DebugMessage + "\n";

			if(Blocker != null) {
				debugText += "Blocker - " + Blocker.name + "\nBlocker Distance - " + BlockerDistance;
			}
			else if(BlockingDoor != null) {
				debugText += "Blocking Door - " + BlockingDoor.name;
			}
			else if(Obstacles != null) {
				debugText += "Obstacles - " + Obstacles.ToString();
			}
			else {
				debugText += base.GetDebugText();
			}

			return debugText;
		}
	}
}
