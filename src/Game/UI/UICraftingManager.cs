using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICraftingManager : OnyxBehavior
	{
	}
}
