using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInterstitialManager : OnyxBehavior
	{
	}
}
