using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIMainMenuManager : OnyxBehavior
	{
	}
}
