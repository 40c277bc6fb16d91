/*
 * Four main-menu audio event kinds numbered 0 to 3, each with a spaced Description label.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum MainMenuUIAudioEventType
	{
		[Description("Corporate Logo")]
		CorporateLogo,
		[Description("Start Screen")]
		StartScreen,
		[Description("New Game")]
		NewGame,
		[Description("Corporate Logo Skip")]
		CorporateLogoSkip
	}
}
