using Onyx;
using UnityEngine;

namespace Game
{
	public class InGameHUD : OnyxBehavior
	{
	}
}
