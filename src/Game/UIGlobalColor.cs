using Onyx;
using UnityEngine;

namespace Game
{
	public class UIGlobalColor : OnyxBehavior
	{
	}
}
