/*
 * Records a jump from StartPosition to EndPosition with an animation variant index and an
 * IsComplete flag. Reset restores all four after the base reset, and the debug text shows the
 * endpoints and the variant.
 */
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class JumpParams : AIParams
	{
		public Vector3 StartPosition;
		public Vector3 EndPosition;
		public int AnimationVariation;
		public bool IsComplete;

		public JumpParams()
		{
			StartPosition = Vector3.zero;
			EndPosition = Vector3.zero;
			AnimationVariation = 0;
			IsComplete = false;
		}

		public override void Reset()
		{
			base.Reset();

			StartPosition = Vector3.zero;
			EndPosition = Vector3.zero;
			AnimationVariation = 0;
			IsComplete = false;
		}

		public override string GetDebugText()
		{
			return "Start - " + StartPosition + "\nEnd - " + EndPosition + "\nAnimation - " + AnimationVariation;
		}
	}
}
