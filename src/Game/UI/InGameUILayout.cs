/*
 * The layout root of the in-game HUD (the master UI scene). ToNguiScale converts screen pixels to
 * the UI's units: the UI is laid out for a fixed height, so a pixel is worth that height over the
 * screen's.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class InGameUILayout : SingletonBehavior<InGameUILayout>
	{
		public const float LayoutHeight = 1080f;

		public static float ToNguiScale { get { return LayoutHeight / Mathf.Max(1, Screen.height); } }
	}
}
