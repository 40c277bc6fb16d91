/*
 * Parameters of a behaviour aimed at a point: the position and how close to it counts as there.
 */
using UnityEngine;

namespace Onyx
{
	public class AIPositionRadiusParams : AIParams
	{
		public Vector3 Position;
		public float Radius;

		public override void Reset()
		{
			base.Reset();
			Position = Vector3.zero;
			Radius = 0f;
		}

		public override Vector3 GetPosition()
		{
			return Position;
		}

		public override void SetPosition(Vector3 position)
		{
			Position = position;
		}

		public override float GetRadius()
		{
			return Radius;
		}

		public override void SetRadius(float radius)
		{
			Radius = radius;
		}

		public override string GetDebugText()
		{
			return "Position - " + Position + "\nRadius - " + Radius;
		}
	}
}
