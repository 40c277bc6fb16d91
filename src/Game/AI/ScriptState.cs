using Onyx;

namespace Game.AI
{
	public class ScriptState : AIState
	{
		public ScriptState()
		{
		}
	
		public override void OnEnter ()
		{
			base.OnEnter ();
			
			// This state trades off control to the script.
			// It immediately finishes and relies on the script to wait here.
			m_isStateFinished = true;
		}
	}
}
