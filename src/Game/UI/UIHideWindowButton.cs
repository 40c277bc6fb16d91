/*
 * Hides the assigned UIHudWindow when the button is clicked, defaulting to the nearest UIHudWindow
 * above it. Plays a sound when the window refuses to close.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
	/// <summary>
	/// Triggers the hiding of its Window when clicked.
	/// </summary>
	[ExecuteInEditMode]
	public class UIHideWindowButton : UIIsButton
	{
		public UIHudWindow Window;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Default window to the parent.
			if (Window == null)
			{
				// GetComponentInParent also checks this GameObject itself.
				Window = GetComponentInParent<UIHudWindow>();
			}
		}

		private void OnClick()
		{
			if (enabled)
			{
				// Clears the hover state before the window hides.
				SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
				// A false result means the window stayed open, and the sound tells the player so.
				if (!Window.HideWindow(false))
				{
					UIAudioManager.Instance.Play(UIAudioEventType.UnableToCloseWindow);
				}
			}
		}
	}
}
