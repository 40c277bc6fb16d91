using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIDisableButtonWhileItemHeld : OnyxBehavior
	{
	}
}
