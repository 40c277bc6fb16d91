/*
 * Keeps the mouse cursor inside the game window (the clip-cursor option) or lets it leave.
 */
using UnityEngine;

namespace Game.UI
{
	public static class WinCursor
	{
		public static void Clip(bool clip)
		{
			Cursor.lockState = clip ? CursorLockMode.Confined : CursorLockMode.None;
		}
	}
}
