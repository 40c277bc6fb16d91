/*
 * The parts of the HUD whose visibility InGameHUD keeps, one bit each, so several combine.
 */
using System;

namespace Game
{
	[Flags]
	public enum HUDVisibleFlags
	{
		Hud = 1,
		InGameUI = 2,
		Navigation = 4,
		PauseUI = 8,
		Tooltips = 16,
		All = Hud | InGameUI | Navigation | PauseUI | Tooltips
	}
}
