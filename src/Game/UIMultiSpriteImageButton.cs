/*
 * A button drawn by several sprites at once (frame, icon, glow...): each state (normal, hover,
 * pressed, disabled, toggled) tints every child sprite with that state's colour. Clicks and presses
 * arrive as the UI camera's OnClick/OnPress/OnHover messages on the collider object (or through
 * NotifyClick/NotifyPress from a hotkey) and go out through onClick, onTooltip and OnHoverAlways.
 * A toggle button flips its ToggleState on click and raises OnToggleStateChanged. SetAppearEnabled
 * and the Override setters change the look only; SetEnabled also stops the button from answering.
 */
using System;
using System.Collections.Generic;
using Game.UI;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game
{
	public class UIMultiSpriteImageButton : UIIsButton
	{
		public Color NormalColor = Color.white;
		public Color HoverColor = new Color(1f, 0.9f, 0.6f, 1f);
		public Color PressedColor = new Color(0.7f, 0.7f, 0.7f, 1f);
		public Color DisabledColor = new Color(0.4f, 0.4f, 0.4f, 1f);
		public Color ToggledColor = new Color(1f, 0.8f, 0.3f, 1f);

		public bool IsToggle;
		public TextMeshPro TextLabel;
		[SerializeField] private GameObject m_collider;

		public Action<GameObject> onClick;
		public Action<GameObject, bool> onTooltip;
		/// Raised on every hover change, even while the button is disabled.
		public readonly OnyxEvent<GameObject, bool> OnHoverAlways = new OnyxEvent<GameObject, bool>();
		public readonly OnyxEvent<UIMultiSpriteImageButton, bool> OnToggleStateChanged = new OnyxEvent<UIMultiSpriteImageButton, bool>();

		private readonly List<UIWidget> m_sprites = new List<UIWidget>();
		private bool? m_appearEnabled;
		private bool m_hovered, m_pressed, m_overrideHighlighted, m_overridePressed;

		public bool ToggleState { get; private set; }

		public GameObject Collider { get { return m_collider ? m_collider : gameObject; } }

		public override void CacheComponents()
		{
			base.CacheComponents();
			ReFindChildren();
			if (TextLabel == null)
				TextLabel = GetComponentInChildren<TextMeshPro>(true);
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			if (m_collider && m_collider != gameObject)
			{
				UIEventListener listener = UIEventListener.Get(m_collider);
				listener.onClick += go => OnClick();
				listener.onPress += (go, state) => OnPress(state);
				listener.onHover += (go, state) => OnHover(state);
				listener.onTooltip += (go, state) => OnTooltip(state);
			}
			UpdateAllImages();
		}

		/// Collects the sprites below the button again, after its children were rebuilt.
		public void ReFindChildren()
		{
			m_sprites.Clear();
			m_sprites.AddRange(GetComponentsInChildren<UISprite>(true));
			UpdateAllImages();
		}

		public override void SetEnabled(bool state)
		{
			base.SetEnabled(state);
			if (!state)
				m_hovered = m_pressed = false;
			UpdateAllImages();
		}

		/// Draws the button as enabled or disabled without changing whether it answers clicks.
		public void SetAppearEnabled(bool state)
		{
			m_appearEnabled = state;
			UpdateAllImages();
		}

		public void ClearAppearEnabled()
		{
			m_appearEnabled = null;
			UpdateAllImages();
		}

		public void SetOverrideHighlighted(bool state)
		{
			m_overrideHighlighted = state;
			UpdateAllImages();
		}

		public void SetOverridePressed(bool state, bool updateImages)
		{
			m_overridePressed = state;
			if (updateImages)
				UpdateAllImages();
		}

		public void SetToggleState(bool state)
		{
			bool changed = ToggleState != state;
			SetToggleStateNoCallback(state);
			if (changed)
				OnToggleStateChanged.Trigger(this, state);
		}

		public void SetToggleStateNoCallback(bool state)
		{
			ToggleState = state;
			UpdateAllImages();
		}

		public void UpdateAllImages()
		{
			bool looksEnabled = m_appearEnabled ?? enabled;
			Color color = !looksEnabled ? DisabledColor
				: (m_pressed || m_overridePressed) ? PressedColor
				: (m_hovered || m_overrideHighlighted) ? HoverColor
				: ToggleState ? ToggledColor : NormalColor;
			for (int i = 0; i < m_sprites.Count; ++i)
			{
				if (m_sprites[i])
					m_sprites[i].color = color;
			}
		}

		/// Acts as a click from sender: the button and its neighbours on this object receive OnClick.
		public void NotifyClick(GameObject sender)
		{
			gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		public void NotifyPress(GameObject sender, bool state)
		{
			gameObject.SendMessage("OnPress", state, SendMessageOptions.DontRequireReceiver);
		}

		private void OnClick()
		{
			if (!enabled)
				return;
			if (IsToggle)
				SetToggleState(!ToggleState);
			if (onClick != null)
				onClick(gameObject);
		}

		private void OnPress(bool state)
		{
			m_pressed = enabled && state;
			UpdateAllImages();
		}

		private void OnHover(bool state)
		{
			m_hovered = enabled && state;
			OnHoverAlways.Trigger(gameObject, state);
			UpdateAllImages();
		}

		private void OnTooltip(bool state)
		{
			if (onTooltip != null)
				onTooltip(gameObject, state);
		}
	}
}
