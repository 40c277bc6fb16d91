/*
 * Timer state for an AI held by a grapple attack, storing that attack and an interrupted flag.
 */
namespace Game.AI
{
	public class GrabbedParams : TimerParams
	{
		public AttackGrapple Attack;
		public bool Interrupted;

		public GrabbedParams()
		{
			Attack = null;
			Interrupted = false;
		}

		public override void Reset()
		{
			Attack = null;
			Interrupted = false;
			base.Reset();
		}

		public override string GetDebugText()
		{
			return "Grabbed By " + Attack.Owner;
		}
	}
}
