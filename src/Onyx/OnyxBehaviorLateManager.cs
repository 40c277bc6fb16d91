/*
 * Runs last each frame (script execution order 1000): calls OnyxLateUpdate on every enabled,
 * started OnyxBehavior, and draws the debug GUI of those that use it.
 */
namespace Onyx
{
	public class OnyxBehaviorLateManager : OnyxBehaviorManagerBase
	{
		private void LateUpdate()
		{
			OnyxBehavior[] behaviors = GetBehaviorsInOrder();
			for (int i = 0; i < behaviors.Length; ++i)
			{
				OnyxBehavior behavior = behaviors[i];
				if (!ShouldUpdate(behavior))
				{
					continue;
				}
				try
				{
					behavior.ManagerLateUpdate();
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.LogException(e, behavior);
				}
			}
		}

		private void OnGUI()
		{
			if (!DebugOnyxGUI)
			{
				return;
			}

			OnyxBehavior[] behaviors = GetBehaviorsInOrder();
			for (int i = 0; i < behaviors.Length; ++i)
			{
				OnyxBehavior behavior = behaviors[i];
				if (ShouldUpdate(behavior) && behavior.UsesOnyxGUI)
				{
					behavior.ManagerGUI();
				}
			}
		}
	}
}
