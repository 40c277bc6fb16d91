using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class HudDisplayCondition : OnyxBehavior
	{
	}
}
