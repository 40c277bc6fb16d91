/*
 * Reads the action that an action behaviour's parameters carry (ActionParams.CurrentAction) from
 * any behaviour's parameters: null for parameters of other kinds.
 */
using Onyx;

namespace Game.AI
{
	public static class AIParamsExtender
	{
		extension(AIParams aiParams)
		{
			public Action CurrentAction
			{
				get { ActionParams actionParams = aiParams as ActionParams; return actionParams != null ? actionParams.CurrentAction : null; }
			}
		}
	}
}
