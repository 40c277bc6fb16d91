using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UITooltipContentTrigger : OnyxBehavior
	{
	}
}
