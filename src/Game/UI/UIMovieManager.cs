/*
 * Plays a full-screen movie (resting, endings) in a window; ForMode names the movie. There is no
 * video here, so a shown movie ends on the next frame.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIMovieManager : UISingletonHudWindow<UIMovieManager>
	{
		public MovieType ForMode;

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			if (WindowActive())
				HideWindow(true);
		}
	}
}
