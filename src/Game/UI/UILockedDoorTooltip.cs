using Onyx;
using UnityEngine;

namespace Game.UI
{
	public static class UILockedDoorTooltip
	{
	}
}
