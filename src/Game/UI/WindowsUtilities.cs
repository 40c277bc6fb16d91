/*
 * Drives the mouse for the console's test commands: converts screen positions (origin bottom
 * left) to window positions (origin top left), moves the cursor there, and presses or releases
 * a mouse button (as a key forced down for the game's input).
 */
using UnityEngine;

namespace Game.UI
{
	public static class WindowsUtilities
	{
		/// <summary>Where the cursor was last moved, in window coordinates.</summary>
		public static Vector2 CursorPosition { get; private set; }

		public static Vector3 ScreenToWindow(Vector3 screen)
		{
			return new Vector3(screen.x, Screen.height - screen.y, screen.z);
		}

		public static void SetRelativeCursorPos(int x, int y) { CursorPosition = new Vector2(x, y); }

		public static void SendMouseDown(int button) { GameInput.ForceKeyDown(KeyCode.Mouse0 + button); }
		public static void SendMouseUp(int button) { GameInput.ReleaseForcedKey(KeyCode.Mouse0 + button); }
	}
}
