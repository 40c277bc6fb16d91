/*
 * Gives the text on its object the font and size of its preset (block text, interaction
 * capitulars...), in the font class the current language needs, and again whenever the language
 * changes. A font class can be forced (SetOverrideFont). Guarantee applies it at once; Cleanup
 * forgets the live labels when the game shuts down.
 */
using System.Collections.Generic;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIDynamicFontSize : OnyxBehavior
	{
		public enum FontPreset
		{
			BlockText,
			BlockTextSuper,
			InteractionCapitularNormal,
			InteractionCapitularSuper
		}

		private static readonly float[] s_presetSizes = { 22f, 26f, 60f, 80f };
		private static readonly List<UIDynamicFontSize> s_live = new List<UIDynamicFontSize>();

		public FontPreset Preset = FontPreset.BlockText;
		public UIDynamicFontManager.FontClass FontClass = UIDynamicFontManager.FontClass.EspinosaRegular;

		private bool m_override;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			s_live.Add(this);
			StringTableManager.OnLanguageChanged += OnLanguageChanged;
			Apply();
		}

		protected override void OnyxDisable()
		{
			s_live.Remove(this);
			StringTableManager.OnLanguageChanged -= OnLanguageChanged;
			base.OnyxDisable();
		}

		private void OnLanguageChanged(Language language)
		{
			Apply();
		}

		public void SetPreset(FontPreset preset)
		{
			Preset = preset;
			Apply();
		}

		/// Uses this font class whatever the language.
		public void SetOverrideFont(UIDynamicFontManager.FontClass font)
		{
			FontClass = font;
			m_override = true;
		}

		public void Apply()
		{
			TMP_Text text = GetComponent<TMP_Text>();
			if (text == null)
				return;
			text.fontSize = s_presetSizes[(int)Preset];
			if (UIDynamicFontManager.Instance)
				text.font = UIDynamicFontManager.Instance.GetFontAsset(FontClass, !m_override);
		}

		public static void Guarantee(UIDynamicFontSize label)
		{
			if (label)
				label.Apply();
		}

		public static void Cleanup()
		{
			s_live.Clear();
		}
	}
}
