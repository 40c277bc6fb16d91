/*
 * The interstitial window: a full-screen page of text and picture between chapters of the story.
 */
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UIInterstitialManager : UISingletonHudWindow<UIInterstitialManager>
	{
		public UIInterstitialManager()
		{
			WindowType = Game.GameData.WindowType.Interstitial;
		}

		public TMP_Text TextLabel;

	}
}
