/*
 * Binds a toggle button to one boolean game option. On awake it subscribes to the button's toggle
 * event and to option reloads, then copies the current option value onto the button. Toggling
 * writes the option and saves preferences.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UIMultiSpriteImageButton))]
	public class UIOptionsSetter : OnyxBehavior
	{
		public GameOption.BoolOption BoolSuboption;

		private UIMultiSpriteImageButton m_button;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_button = GetComponent<UIMultiSpriteImageButton>();
			m_button.OnToggleStateChanged.Subscribe(OnToggleStateChanged);
			GameState.Option.OptionsReloaded += OnOptionsReloaded;
			OnOptionsReloaded(GameState.Option);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			GameState.Option.OptionsReloaded -= OnOptionsReloaded;
		}

		private void OnOptionsReloaded(GameMode options)
		{
			if ((bool)m_button)
			{
				// Sets the state without firing the toggle callback, so a reload does not trigger
				// another save.
				m_button.SetToggleStateNoCallback(options.GetOption(BoolSuboption));
			}
		}

		private void OnToggleStateChanged(UIMultiSpriteImageButton sender, bool state)
		{
			GameState.Option.SetOption(BoolSuboption, state);
			GameState.Option.SaveToPrefs();
		}
	}
}
