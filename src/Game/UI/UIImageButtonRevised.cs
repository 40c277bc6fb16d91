/*
 * A button drawn by one sprite that swaps sprite name and tint by state: normal, hovered, pressed
 * (also while toggled on or forced down) and disabled. Hover and press come from the UI camera's
 * OnHover/OnPress messages or from ForceHover/ForceDown. OverrideDisabled draws the button with
 * OverrideDisabledColor while it still answers; SetAppearEnabled changes only the look.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIImageButtonRevised : UIIsButton
	{
		public UISprite Target;
		public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
		public Color NeutralColor = Color.white;
		public Color MousedColor = Color.white;
		public Color PressedColor = Color.white;
		public Color DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public Color OverrideDisabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public bool OverrideDisabled;
		/// When false the sprite keeps its own colour and only its name changes.
		public bool ColorSprite = true;
		/// Makes the sprite pixel perfect after each change of sprite name.
		public bool ResizeSprite;
		/// Set on item icons, whose buttons open the inspect window.
		public bool IsInspectable;

		private bool m_forceHover, m_forceDown, m_pressed, m_toggled, m_overridePressed;
		private bool? m_appearEnabled;

		public bool Hovered { get; private set; }

		public override void CacheComponents()
		{
			base.CacheComponents();
			if (Target == null)
				Target = GetComponentInChildren<UISprite>(true);
			if (Target != null && string.IsNullOrEmpty(normalSprite))
				normalSprite = Target.spriteName;
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			UpdateImage();
		}

		public override void SetEnabled(bool state)
		{
			base.SetEnabled(state);
			UpdateImage();
		}

		public void SetAppearEnabled(bool state)
		{
			m_appearEnabled = state;
			UpdateImage();
		}

		public void SetToggleState(bool state)
		{
			m_toggled = state;
			UpdateImage();
		}

		public void SetOverridePressed(bool state)
		{
			m_overridePressed = state;
			UpdateImage();
		}

		public void ForceHover(bool state)
		{
			m_forceHover = state;
			UpdateImage();
		}

		public void ForceDown(bool state)
		{
			m_forceDown = state;
			UpdateImage();
		}

		public void ChangeNormalSprite(string sprite)
		{
			normalSprite = sprite;
			UpdateImage();
		}

		public void UpdateImage()
		{
			if (Target == null)
				return;
			bool looksEnabled = (m_appearEnabled ?? enabled) && !OverrideDisabled;
			bool down = m_pressed || m_forceDown || m_toggled || m_overridePressed;
			bool over = Hovered || m_forceHover;
			string sprite = !looksEnabled ? disabledSprite : down ? pressedSprite : over ? hoverSprite : normalSprite;
			Target.spriteName = string.IsNullOrEmpty(sprite) ? normalSprite : sprite;
			if (ColorSprite)
				Target.color = OverrideDisabled ? OverrideDisabledColor : !looksEnabled ? DisabledColor : down ? PressedColor : over ? MousedColor : NeutralColor;
			if (ResizeSprite)
				Target.MakePixelPerfect();
		}

		private void OnHover(bool isOver)
		{
			Hovered = isOver;
			UpdateImage();
		}

		private void OnPress(bool isPressed)
		{
			m_pressed = isPressed && enabled;
			UpdateImage();
		}
	}
}
