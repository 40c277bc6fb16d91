/*
 * Re-checks the conditional toggles of the loaded scenes on request, once per scene load.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.UI
{
	public class ConditionalToggleManager : SingletonBehavior<ConditionalToggleManager>
	{
		readonly HashSet<ConditionalToggle> m_checked = new HashSet<ConditionalToggle>();

		public void ResetBetweenSceneLoads() { m_checked.Clear(); }
	}
}
