/*
 * Settings of the current game mode: how often the kill camera plays and what it shows, and
 * when each group of the HUD is shown.
 */
namespace Game
{
	public class GameMode
	{
		public enum KillCamFrequency
		{
			Never,
			LastOnly,
			Always,
		}

		public enum KillCamFlavorMode
		{
			FlavorAndMessages,
			PartyOnly,
			EnemiesOnly,
		}

		/// <summary>A group of HUD elements that can be hidden together.</summary>
		public enum HudGroupType
		{
			General,
		}

		/// <summary>When a HUD group shows: the options menu lists them in this order.</summary>
		public enum HudDisplayType
		{
			AlwaysShow,
			PauseOnly,
			NeverShow,
		}

		/// <summary>The game situation a HUD display setting applies to.</summary>
		public enum HudDisplayCondition
		{
			OutOfCombat,
			InCombat,
		}
	}
}
