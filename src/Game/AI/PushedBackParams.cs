/*
 * Describes a knockback as a start point, a direction, a distance and a speed, plus flags for
 * locking orientation or orienting backwards. Reset zeroes all of it after the base reset, and the
 * debug text leaves out the start point and the flags.
 */
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class PushedBackParams : AIParams
	{
		public Vector3 StartPosition;
		public Vector3 Direction;
		public float Distance;
		public float Speed;
		public bool LockOrientation;
		public bool OrientBackwards;

		public PushedBackParams()
		{
			StartPosition = Vector3.zero;
			Direction = Vector3.zero;
			Distance = 0f;
			Speed = 0f;
			LockOrientation = false;
			OrientBackwards = false;
		}

		public override void Reset()
		{
			base.Reset();

			StartPosition = Vector3.zero;
			Direction = Vector3.zero;
			Distance = 0f;
			Speed = 0f;
			LockOrientation = false;
			OrientBackwards = false;
		}

		public override string GetDebugText()
		{
			return "Direction - " + Direction + "\nDistance - " + Distance + "\nSpeed - " + Speed;
		}
	}
}
