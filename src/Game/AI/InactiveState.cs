/*
 * Takes the owner out of action by stopping its Mover and disabling that component on the first
 * update; a missing Mover is skipped.
 */
using Onyx;

namespace Game.AI
{
	public class InactiveState : AIState
	{
		private AIController m_aiController;

		public InactiveState()
		{
		}

		public override void Reset()
		{
			base.Reset();
			m_aiController = null;
		}

		public override void OnEnter()
		{
			m_aiController = Owner.GetComponent<AIController>();
		}

		public override void OnFirstUpdate()
		{
			Mover mover = m_aiController.Mover;
			
			if (mover != null)
			{
				mover.Stop();
				mover.enabled = false;
			}
		}
	}
}
