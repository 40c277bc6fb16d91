/*
 * The game's fonts by class (regular, ornaments, and the replacements used for Cyrillic, Hangul
 * and Hanzi text). A class without an assigned asset gets an empty font asset named after it, so
 * font tags still name a font.
 */
using System.Collections.Generic;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIDynamicFontManager : SingletonBehavior<UIDynamicFontManager>
	{
		public enum FontClass
		{
			EspinosaRegular,
			EspinosaOrnaments,
			CyrillicReplacement,
			HangulReplacement,
			HanziReplacement
		}

		[Tooltip("One font per FontClass, in the enum's order.")]
		public TMP_FontAsset[] Fonts = new TMP_FontAsset[0];

		private readonly Dictionary<FontClass, TMP_FontAsset> m_placeholders = new Dictionary<FontClass, TMP_FontAsset>();

		/// The font of the class; with replace, the replacement font the current language needs
		/// takes the place of the regular one.
		public TMP_FontAsset GetFontAsset(FontClass font, bool replace)
		{
			if (replace && font == FontClass.EspinosaRegular && StringTableManager.CurrentLanguage != null)
			{
				switch (StringTableManager.CurrentLanguage.Charset)
				{
					case Language.CharacterSet.Cyrillic: font = FontClass.CyrillicReplacement; break;
					case Language.CharacterSet.Hangul: font = FontClass.HangulReplacement; break;
					case Language.CharacterSet.Hanzi: font = FontClass.HanziReplacement; break;
				}
			}
			int i = (int)font;
			if (Fonts != null && i < Fonts.Length && Fonts[i] != null)
				return Fonts[i];
			TMP_FontAsset placeholder;
			if (!m_placeholders.TryGetValue(font, out placeholder))
			{
				placeholder = ScriptableObject.CreateInstance<TMP_FontAsset>();
				placeholder.name = font.ToString();
				m_placeholders[font] = placeholder;
			}
			return placeholder;
		}
	}
}
