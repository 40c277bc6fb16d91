/*
 * The UI's colour palette: one colour for each PresetColor, the colours of conversation responses
 * for each conversation style, and the colours of glossary links by background and buff state.
 * Colour tags for rich text are built from the same palette. SGet answers the default palette when
 * no palette object is loaded.
 */
using System;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// A single scene object holds these colours. SGet reads that Instance and falls back to
	/// s_defaultPalette when there is none, so callers without the object still get the stock
	/// colours.
	/// </summary>
	public class UIGlobalColor : SingletonBehavior<UIGlobalColor>
	{
		/// <summary>
		/// Get(style, type) casts these values to an array index, so their order must match the
		/// four-entry colour arrays: Response 0, Read 1, MouseOver 2, Invalid 3.
		/// </summary>
		public enum ConversationResponseType
		{
			Response,
			Read,
			MouseOver,
			Invalid
		}

		/// <summary>
		/// Chooses between ParchmentLinks and DarkLinks in the link overload of Get.
		/// </summary>
		public enum LinkStyle
		{
			Parchment,
			Dark
		}

		/// <summary>
		/// Buff and Debuff take precedence over style and hover; Normal falls through to the chosen
		/// LinkColors.
		/// </summary>
		public enum LinkType
		{
			Normal,
			Buff,
			Debuff
		}

		/// The colours of glossary links in one label: normal and hovered.
		[Serializable]
		public class LinkColors
		{
			public Color Normal = new Color(0.2f, 0.35f, 0.6f, 1f);
			public Color Hovered = new Color(0.35f, 0.55f, 0.85f, 1f);
		}

		/// <summary>
		/// Indexed by (int)PresetColor and holding 24 entries, so it can answer only PresetColor
		/// values 0 to 23. It serves as the fallback in both Get and SGet.
		/// </summary>
		private static readonly Color[] s_defaultPalette =
		{
			Color.white, new Color(0.5f, 0.5f, 0.5f, 1f), new Color(0.16f, 0.13f, 0.1f, 1f), new Color(0.4f, 0.37f, 0.33f, 1f),
			new Color(0.85f, 0.8f, 0.7f, 1f), new Color(0.95f, 0.91f, 0.8f, 1f), new Color(1f, 0.85f, 0.3f, 1f), new Color(0.45f, 0.33f, 0.2f, 1f),
			new Color(0.6f, 0.52f, 0.42f, 1f), new Color(0.55f, 0.7f, 0.45f, 1f), new Color(0.2f, 0.35f, 0.6f, 1f), new Color(0.7f, 0.15f, 0.1f, 1f),
			new Color(0.55f, 0.45f, 0.35f, 1f), new Color(0.8f, 0.8f, 0.55f, 1f), new Color(0.55f, 0.55f, 0.55f, 1f), new Color(0.8f, 0.2f, 0.15f, 1f),
			new Color(0.6f, 0.4f, 0.4f, 1f), new Color(0.35f, 0.6f, 0.9f, 1f), new Color(0.6f, 0.4f, 0.9f, 1f), new Color(0.9f, 0.75f, 0.3f, 1f),
			new Color(0.9f, 0.75f, 0.3f, 1f), new Color(0.8f, 0.2f, 0.15f, 1f), new Color(0.65f, 0.5f, 0.3f, 1f), new Color(0.35f, 0.6f, 0.85f, 1f)
		};

		[Tooltip("One colour per PresetColor, in the enum's order.")]
		public Color[] Palette = (Color[])s_defaultPalette.Clone();

		[Tooltip("Response, read, mouse-over and invalid colours of conversation responses.")]
		public Color[] ConversationColors = { new Color(0.16f, 0.13f, 0.1f, 1f), new Color(0.45f, 0.4f, 0.35f, 1f), new Color(0.55f, 0.3f, 0.1f, 1f), new Color(0.5f, 0.5f, 0.5f, 1f) };
		[Tooltip("The same four colours in scripted interactions.")]
		public Color[] ScriptedInteractionColors = { new Color(0.16f, 0.13f, 0.1f, 1f), new Color(0.45f, 0.4f, 0.35f, 1f), new Color(0.55f, 0.3f, 0.1f, 1f), new Color(0.5f, 0.5f, 0.5f, 1f) };

		public LinkColors ParchmentLinks = new LinkColors();
		public LinkColors DarkLinks = new LinkColors { Normal = new Color(0.55f, 0.7f, 1f, 1f), Hovered = new Color(0.8f, 0.9f, 1f, 1f) };
		public Color BuffColor = new Color(0.15f, 0.5f, 0.15f, 1f);
		public Color DebuffColor = new Color(0.7f, 0.15f, 0.1f, 1f);

		public Color FailedCheck = new Color(0.7f, 0.15f, 0.1f, 1f);
		public Color NoAppearanceColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		/// <summary>
		/// Raised from OnyxValidate so that listeners can read the colours again.
		/// </summary>
		public event Action OnColorChanged;

		public Color SuppressedEffect { get { return Get(PresetColor.SuppressedEffect); } }
		public Color HostileSuppressedEffect { get { return Get(PresetColor.HostileSuppressedEffect); } }
		public Color SkillAssist { get { return Get(PresetColor.SkillAssist); } }

		public Color Get(PresetColor color)
		{
			int i = (int)color;
			// A null Palette, or one shorter than the index, falls back to the default entry; for
			// example, a 20-entry Palette asked for index 22 returns s_defaultPalette[22].
			return Palette != null && i < Palette.Length ? Palette[i] : s_defaultPalette[i];
		}

		public static Color SGet(PresetColor color)
		{
			// A Unity object converts to false when it is missing, so with no instance this reads
			// the default palette directly.
			return Instance ? Instance.Get(color) : s_defaultPalette[(int)color];
		}

		public Color Get(UIConversationStyle style, ConversationResponseType type)
		{
			// Scripted interactions use their own array; every other style shares
			// ConversationColors.
			return (style == UIConversationStyle.ScriptedInteraction ? ScriptedInteractionColors : ConversationColors)[(int)type];
		}

		public Color Get(PresetColor color, LinkStyle style, bool hovered, LinkType type)
		{
			// Colours other than Link ignore style, hover and type. For example, Link with Dark
			// style, hovered and Normal type returns DarkLinks.Hovered, while a Buff type returns
			// BuffColor whatever the hover state.
			if (color != PresetColor.Link)
				return Get(color);
			if (type == LinkType.Buff)
				return BuffColor;
			if (type == LinkType.Debuff)
				return DebuffColor;
			LinkColors links = style == LinkStyle.Dark ? DarkLinks : ParchmentLinks;
			return hovered ? links.Hovered : links.Normal;
		}

		public string GetColorOpenTag(PresetColor color)
		{
			// The tag is built from this instance's palette, not from the static defaults.
			return TextTagging.CreateColorTag(Get(color));
		}

		protected override void OnyxValidate()
		{
			// Listeners are notified only after the base validation has run.
			base.OnyxValidate();
			if (OnColorChanged != null)
				OnColorChanged();
		}
	}
}
