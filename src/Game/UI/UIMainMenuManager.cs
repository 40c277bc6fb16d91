/*
 * The main menu: its buttons (new game, load, options, quit...) and whether the menu takes input
 * (MenuActive). Returning to it after an error is flagged so the menu can say so. The new-game
 * button shows the new-game challenge window.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIMainMenuManager : SingletonBehavior<UIMainMenuManager>
	{
		/// Set when the game returns to the main menu because something failed.
		public static bool s_ReturningToMainMenuFromError;

		public List<UIIsButton> Buttons = new List<UIIsButton>();

		public UIMultiSpriteImageButton NewGameButton;

		private bool m_menuActive = true;

		public bool MenuActive
		{
			get { return m_menuActive; }
			set
			{
				m_menuActive = value;
				SetButtonsEnabled(value);
			}
		}

		public void SetButtonsEnabled(bool enabled)
		{
			foreach (UIIsButton button in Buttons)
			{
				if (button)
					button.SetEnabled(enabled);
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			MenuActive = true;
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			NewGameButton.onClick += OnNewGameClick;
		}

		private void OnNewGameClick(GameObject sender)
		{
			UIChallengesManager.Instance.ShowWindow();
		}
	}
}
