/*
 * Makes the toggle buttons below it behave as radio buttons: choosing one (a click or DoSelect)
 * toggles it on and every other off, and raises OnRadioSelectionChanged with the chosen button.
 * Reinitialize (or Reinit) collects the buttons again after they changed.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIRadioButtonGroup : OnyxBehavior
	{
		public event Action<UIMultiSpriteImageButton> OnRadioSelectionChanged;

		private readonly List<UIMultiSpriteImageButton> m_buttons = new List<UIMultiSpriteImageButton>();

		public UIMultiSpriteImageButton Selected { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			Reinitialize();
		}

		public void Reinitialize()
		{
			foreach (UIMultiSpriteImageButton button in m_buttons)
			{
				if (button)
					button.onClick -= DoSelect;
			}
			m_buttons.Clear();
			m_buttons.AddRange(GetComponentsInChildren<UIMultiSpriteImageButton>(true));
			foreach (UIMultiSpriteImageButton button in m_buttons)
				button.onClick += DoSelect;
		}

		public void Reinit()
		{
			Reinitialize();
		}

		public void DoSelect(GameObject go)
		{
			UIMultiSpriteImageButton chosen = go ? go.GetComponent<UIMultiSpriteImageButton>() : null;
			foreach (UIMultiSpriteImageButton button in m_buttons)
			{
				if (button)
					button.SetToggleStateNoCallback(button == chosen);
			}
			Selected = chosen;
			if (chosen != null && OnRadioSelectionChanged != null)
				OnRadioSelectionChanged(chosen);
		}
	}
}
