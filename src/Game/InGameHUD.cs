/*
 * The in-game HUD's shared state and settings: which parts of the HUD the engine lets show (the
 * cinematics and the world map switch them), whether the player hid the HUD (ShowHUD) or chose the
 * minimal UI, the highlight and inspect modes, the friend and foe colours, the circles and effects
 * that characters spawn, and the icon sprites of usable objects. Each visibility change raises
 * OnHudVisibilityChanged.
 */
using System;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public class InGameHUD : SingletonBehavior<InGameHUD>
	{
		[Serializable]
		public class CharacterHealthStage
		{
			[Tooltip("The lowest fraction of maximum health at which this stage shows.")]
			public float HealthRatioMin;
			public Color Color = Color.white;
		}

		[Serializable]
		public class ColliderIcon
		{
			public ColliderIconType Type;
			public string Sprite;
			public string ActiveSprite;
		}

		public Color FriendlyColor = new Color(0.2f, 0.8f, 0.2f, 1f);
		public Color FoeColor = new Color(0.85f, 0.15f, 0.15f, 1f);
		public Color FriendlyCombatLogColor = new Color(0.6f, 0.9f, 0.6f, 1f);
		public Color FoeCombatLogColor = new Color(0.95f, 0.55f, 0.55f, 1f);
		public GameObject LevelUpVfx;
		public GameObject DestinationCircle;
		public GameObject TargetCircle;
		public CharacterHealthStage[] CharacterHealthStages = { new CharacterHealthStage { HealthRatioMin = 0.75f } };
		public ColliderIcon[] ColliderIcons = new ColliderIcon[0];

		/// Whether the current Trial of Iron session may save on quitting.
		public bool TrialOfIronQuitSaveAllowed = true;

		/// The player is picking things to inspect; clicks on items open their inspect window.
		public bool InspectMode;

		public readonly OnyxEvent OnHudVisibilityChanged = new OnyxEvent();
		public event Action<bool> OnHighlightChanged;

		private HUDVisibleFlags m_engineFlags = HUDVisibleFlags.All;
		private bool m_showHud = true;
		private bool m_minimalUI;
		private bool m_highlightActive;

		/// The player's own switch for the whole HUD.
		public bool ShowHUD
		{
			get { return m_showHud; }
			set
			{
				if (m_showHud == value)
					return;
				m_showHud = value;
				RefreshVisibility();
			}
		}

		/// Objects of interest are highlighted (the highlight key is held or toggled).
		public bool HighlightActive
		{
			get { return m_highlightActive; }
			set
			{
				if (m_highlightActive == value)
					return;
				m_highlightActive = value;
				if (OnHighlightChanged != null)
					OnHighlightChanged(value);
			}
		}

		public bool GetMinimalUIStateActivate()
		{
			return m_minimalUI;
		}

		public void SetHudEngineFlagVisible(HUDVisibleFlags flags, bool visible)
		{
			HUDVisibleFlags old = m_engineFlags;
			m_engineFlags = visible ? (m_engineFlags | flags) : (m_engineFlags & ~flags);
			if (old != m_engineFlags)
				RefreshVisibility();
		}

		/// A part shows when the engine allows every flag asked for and the player shows the HUD;
		/// the minimal UI keeps only the pause UI.
		public bool GetHudFlagVisible(HUDVisibleFlags flags)
		{
			if ((m_engineFlags & flags) != flags)
				return false;
			if (!m_showHud)
				return false;
			return !m_minimalUI || flags == HUDVisibleFlags.PauseUI;
		}

		/// Shows every part again, whatever hid it.
		public void ForceShowUI()
		{
			m_engineFlags = HUDVisibleFlags.All;
			m_showHud = true;
			m_minimalUI = false;
			RefreshVisibility();
		}

		public void RefreshVisibility()
		{
			OnHudVisibilityChanged.Trigger();
		}

		public static string GetColliderIcon(ColliderIconType type, bool active)
		{
			if (Instance != null)
			{
				foreach (ColliderIcon icon in Instance.ColliderIcons)
				{
					if (icon.Type == type)
						return active && !string.IsNullOrEmpty(icon.ActiveSprite) ? icon.ActiveSprite : icon.Sprite;
				}
			}
			return string.Empty;
		}

		/// Shows an icon on the sprite (or, when given, the texture's object shows the sprite).
		public static void SetWidgetIcon(UITexture texture, UISprite sprite, IIcon icon)
		{
			SetWidgetIcon(texture, sprite, icon != null ? icon.GetSpriteIcon() : SpriteKey.Empty);
		}

		public static void SetWidgetIcon(UITexture texture, UISprite sprite, SpriteKey icon)
		{
			if (texture != null)
				texture.gameObject.SetActive(false);
			if (sprite == null)
				return;
			sprite.gameObject.SetActive(!icon.IsEmpty);
			if (!icon.IsEmpty)
				icon.CopyDataToSprite(sprite);
		}
	}
}
