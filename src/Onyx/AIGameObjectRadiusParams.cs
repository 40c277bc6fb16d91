/*
 * Parameters of a behaviour aimed at an object, with how close to it counts as there.
 */
namespace Onyx
{
	public class AIGameObjectRadiusParams : AIGameObjectParams
	{
		public float Radius;

		public override void Reset()
		{
			base.Reset();
			Radius = 0f;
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
			return base.GetDebugText() + "\nRadius - " + Radius;
		}
	}
}
