/*
 * Builds TextMesh Pro rich-text markup strings from fixed tag constants and helpers that wrap
 * values in link, font, inline sprite, colour, mark, tab-stop and indent tags. CreateLinkText
 * prefixes a protocol name, strips symbols and caps the value's length. CreateDebugLinkText picks
 * a protocol by looking a guid up in several registries, and ConvertLinks rewrites forum-style url
 * tags through CreateLinkText. FormatExceptParams wraps a whole format string in one tag while
 * keeping every argument outside it.
 */
using System;
using System.Text;
using Game.UI;
using Onyx;
using UnityEngine;

namespace Game
{
	public static class TextTagging
	{
		public const string BoldTagBegin = "<b>";
		public const string BoldTagEnd = "</b>";
		public const string ItalicTagBegin = "<i>";
		public const string ItalicTagEnd = "</i>";
		public const string UnderlineTagBegin = "<u>";
		public const string UnderlineTagEnd = "</u>";
		public const string StrikethroughTagBegin = "<s>";
		public const string StrikethroughTagEnd = "</s>";
		public const string LowercaseTagBegin = "<lowercase>";
		public const string LowercaseTagEnd = "</lowercase>";
		public const string UppercaseTagBegin = "<uppercase>";
		public const string UppercaseTagEnd = "</uppercase>";
		public const string SmallcapsTagBegin = "<smallcaps>";
		public const string SmallcapsTagEnd = "</smallcaps>";
		public const string NoParseTagBegin = "<noparse>";
		public const string NoParseTagEnd = "</noparse>";
		public const string NoBreakTagBegin = "<nobr>";
		public const string NoBreakTagEnd = "</nobr>";
		public const string SubscriptTagBegin = "<sub>";
		public const string SubscriptTagEnd = "</sub>";
		public const string SuperscriptTagBegin = "<sup>";
		public const string SuperscriptTagEnd = "</sup>";
		public const string AlignLeftBegin = "<align=\"left\">";
		public const string AlignCenterBegin = "<align=\"center\">";
		public const string AlignRightBegin = "<align=\"right\">";
		public const string AlignEnd = "</align>";
		private const string MarkTagOpen = "<mark=#";
		private const string MarkTagClose = ">";
		public const string MarkTagEnd = "</mark>";
		private const string ColorTagOpen = "<#";
		private const string ColorTagClose = ">";
		public const string ColorTagEnd = "</color>";
		private const string FontTagOpen = "<font=\"";
		private const string FontTagClose = "\">";
		public const string FontTagEnd = "</font>";
		public const string LinkTagOpen = "<link=\"";
		public const string LinkTagClose = "\">";
		public const string LinkTagEnd = "</link>";
		private const string SpriteTagOpen = "<sprite=\"Inline\"";
		private const string SpriteNameOpen = " name=\"";
		private const string SpriteNameClose = "\"";
		private const string SpriteColorOpen = " color=#";
		private const string SpriteColorClose = "";
		private const string SpriteTint = " tint=1";
		private const string SpriteTagClose = ">";
		public const char TagOpen = '<';
		public const char TagClose = '>';
		private const string TabTagOpen = "<pos=";
		private const string TabTagClose = ">";
		private const string IndentTagOpen = "<indent=";
		private const string IndentTagClose = ">";
		public const string IndentTagEnd = "</indent>";

		/// <summary>
		/// Values index LinkProtocolStrings, so both lists must keep the same order and length.
		/// </summary>
		public enum LinkProtocol {
			Glossary,
			GameData,
			DebugGameData,
			BuffValue,
			DebuffValue,
			NeutralValue,
			Instance,
			CompleteAdventure,
			AssistBreakdown,
			StringTooltip,
			OnyxObject,
			None,
		};
		/// <summary>
		/// None maps to an empty entry, but CreateLinkText never reads it because it adds no prefix
		/// for None.
		/// </summary>
		public static string[] LinkProtocolStrings = new string[] {
			"glossary",
			"gamedata",
			"debuggamedata",
			"buffvalue",
			"debuffvalue",
			"neutralvalue",
			"instance",
			"completeadventure",
			"assistbreakdown",
			"stringtooltip",
			"onyxobject",
			"",
		};

		/// <summary>
		/// Lookups run in a fixed order and the first hit wins: game data object, Onyx object,
		/// special character id, then scene instance. A special character id or an unknown guid
		/// comes back as plain text, not a link.
		/// </summary>
		public static string CreateDebugLinkText(Guid guid, string guidString = "") {
			// A supplied guidString is used verbatim as both the link value and the fallback text.
			if (string.IsNullOrEmpty(guidString)) {
				guidString = guid.ToString();
			}

			var gdo = ResourceManager.GetGameDataObject(guid);
			if (!Onyx.DataObject.IsNullOrEmpty(gdo)) {
				return CreateLinkText(LinkProtocol.DebugGameData, guidString, gdo.DebugName);
			}

			var oob = Onyx.OnyxObject.FindObjectByID(guid);
			if (oob != null) {
				return CreateLinkText(LinkProtocol.OnyxObject, guidString, "OnyxObject");
			}

			var candidateSpecial = SpecialCharacterInstanceID.GetSpecialTypeFromGuid(guid);
			if (candidateSpecial != SpecialCharacterInstanceID.SpecialCharacterInstance.Invalid) {
				return guidString;
			}

			GameObject go = InstanceID.GetObjectByID(guid);
			if (go != null) {
				return CreateLinkText(LinkProtocol.Instance, guidString, go.name);
			}

			return guidString;
		}

		public static string CreateLinkText(LinkProtocol protocol, string protocolValue, string linkText) {
			if (protocol != LinkProtocol.None) {
				protocolValue = LinkProtocolStrings[(int)protocol] + "://" + protocolValue;
			}

			protocolValue = NGUITools.StripSymbols(protocolValue);

			const int maxLinkLength = 191;
			int curLength = LinkTagOpen.Length + protocolValue.Length + LinkTagClose.Length;
			// The opener is 7 characters and the closer 2, so a value over 184 characters is cut
			// to 183 plus an ellipsis, which makes 184. For a 200-character value, 9 + 200 - 2 =
			// 207 exceeds 191, and 191 - 7 - 2 + 2 - 1 = 183 characters are kept.
			if (curLength - 2 > maxLinkLength) {
				protocolValue = protocolValue.Substring(0, maxLinkLength - LinkTagOpen.Length - LinkTagClose.Length + 2 - 1) + '…';
			}

			return LinkTagOpen + protocolValue + TextTagging.LinkTagClose + linkText + TextTagging.LinkTagEnd;
		}

		public static string CreateFontTag(UIDynamicFontManager.FontClass font) {
			return FontTagOpen + SingletonBehavior<UIDynamicFontManager>.Instance.GetFontAsset(font, false).name + FontTagClose;
		}

		public static string CreateSpriteTag(SpriteKey sprite) {
			// Only the GameSystemIcons atlas is accepted; any other atlas logs an error and yields
			// the untinted missing_icon tag.
			if (sprite.Atlas != SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons) {
				UnityEngine.Debug.LogError("Sprites must be on the GameSystemIcons atlas to be inlined.");
				return CreateSpriteTag("missing_icon");
			}
			return CreateSpriteTag(sprite.SpriteName);
		}

		public static string CreateSpriteTag(string sprite, bool tinted) {
			if (tinted) {
				return CreateTintedSpriteTag(sprite);
			}
			else {
				return CreateSpriteTag(sprite);
			}
		}

		/// <summary>
		/// The name is lowercased with the invariant culture, so "Coin" gives &lt;sprite="Inline"
		/// name="coin"&gt;. A null or empty name gives an empty string, not a tag.
		/// </summary>
		public static string CreateSpriteTag(string sprite) {
			if (string.IsNullOrEmpty(sprite)) {
				return string.Empty;
			}

			return SpriteTagOpen + SpriteNameOpen + sprite.ToLowerInvariant() + SpriteNameClose + SpriteTagClose;
		}

		public static string CreateTintedSpriteTag(SpriteKey sprite) {
			if (sprite.Atlas != SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons) {
				UnityEngine.Debug.LogError("Sprites must be on the GameSystemIcons atlas to be inlined.");
				// The fallback is untinted even on this tinted path.
				return CreateSpriteTag("missing_icon");
			}
			return CreateTintedSpriteTag(sprite.SpriteName);
		}

		public static string CreateTintedSpriteTag(string sprite) {
			if (string.IsNullOrEmpty(sprite)) {
				return string.Empty;
			}

			// Same as the plain tag, with tint=1 added before the closing bracket.
			return SpriteTagOpen + SpriteNameOpen + sprite.ToLowerInvariant() + SpriteNameClose + SpriteTint + SpriteTagClose;
		}

		public static string CreateSpriteTag(string sprite, Color color) {
			if (string.IsNullOrEmpty(sprite)) {
				return string.Empty;
			}

			// The colour is encoded by NGUITools.EncodeColor and written right after color=#.
			return SpriteTagOpen + SpriteNameOpen + sprite.ToLowerInvariant() + SpriteNameClose + SpriteColorOpen + NGUITools.EncodeColor(color) + SpriteColorClose + SpriteTagClose;
		}

		public static string CreateMarkTag(Color color) {
			return MarkTagOpen + NGUITools.EncodeColor(color) + MarkTagClose;
		}

		public static string CreatePercentageTabTag(float tabstop) {
			// The % unit makes the position a share of the line width instead of an absolute
			// offset.
			return TabTagOpen + FloatUtils.ToStringInvariant(tabstop) + "%" + TabTagClose;
		}
		public static string CreatePercentageIndentTag(float indentstop) {
			return IndentTagOpen + FloatUtils.ToStringInvariant(indentstop) + "%" + IndentTagClose;
		}
		public static string CreateEmsIndentTag(float indentstop) {
			// The em unit scales with font size, unlike the percentage variants.
			return IndentTagOpen + FloatUtils.ToStringInvariant(indentstop) + "em" + IndentTagClose;
		}
		public static string CreateEmTabTag(float ems) {
			return TabTagOpen + FloatUtils.ToStringInvariant(ems) + "em" + TabTagClose;
		}

		public static string CreateColorTag(Color color) {
			return CreateColorTag(NGUITools.EncodeColor(color));
		}

		public static string CreateColorTag(string colorCode) {
			// The code follows "<#" directly, so it is expected as a bare hex code like the output
			// of NGUITools.EncodeColor.
			return ColorTagOpen + colorCode + ColorTagClose;
		}

		public static string ColorizeText(string text, Color color) {
			return ColorizeText(text, NGUITools.EncodeColor(color));
		}

		public static string ColorizeText(string text, string colorCode) {
			return CreateColorTag(colorCode) + text + ColorTagEnd;
		}

		// Formats a color tag on all parameters except the open/close tags and the parameters
		public static string FormatWithColor(string fstring, Color stringcolor, params object[] pms) {
			string openTag = CreateColorTag(stringcolor);
			string closeTag = TextTagging.ColorTagEnd;
			return FormatExceptParams(fstring, openTag, closeTag, pms);
		}

		// Formats exactly like string.Format, except the parameters are all wrapped with the a tag, closing and reopening the tag if need be.
		public static string FormatExceptParams(string fstring, string openTag, string closeTag, params object[] pms) {
			var sb = new StringBuilder();

			for (int i = 0; i < pms.Length; ++i) {
				// Each argument is closed off from the surrounding tag, and the tag is reopened
				// after it. This overwrites the caller's pms array in place.
				pms[i] = closeTag + pms[i].ToString() + openTag;
			}

			sb.Append(openTag);
			// For "Deal {0} damage" with argument 5, the result is open, "Deal ", close, "5",
			// open, " damage", close.
			sb.AppendCatchFormat(fstring, pms);
			sb.Append(closeTag);

			return sb.ToString();
		}

		// converts artifacts of BBCode format to a format supporte by the TMP parser
		public static string ConvertLinks(string text) {
			string result = string.Empty;
			int cursor = 0;
			string openTag = "[url=";
			string closeTag = "[/url]";

			// Both the opening and the closing tag are matched case-insensitively.
			for (
				int foundTagOpenIdx = text.IndexOf(openTag, StringComparison.InvariantCultureIgnoreCase);
				foundTagOpenIdx >= 0;
				foundTagOpenIdx = text.IndexOf(openTag, foundTagOpenIdx + 1, StringComparison.InvariantCultureIgnoreCase)
			) {
				// Text between the previous link and this tag is copied unchanged.
				result += text.Substring(cursor, foundTagOpenIdx - cursor);

				//found tag
				int innerOpenStart = text.IndexOf(']', foundTagOpenIdx);
				int innerOpenStartRaw = foundTagOpenIdx + openTag.Length;
				// The url runs from after "[url=" to the first ']', and the link text runs from
				// there to the next "[/url]". So "See [url=abc]Read[/url]." gives url abc and text
				// Read, and becomes See <link="abc">Read</link>.
				string url = text.Substring(innerOpenStartRaw, innerOpenStart - innerOpenStartRaw);
				int innerCloseStart = text.IndexOf(closeTag, innerOpenStart, StringComparison.InvariantCultureIgnoreCase);
				string innerText = text.Substring(innerOpenStart + 1, innerCloseStart - innerOpenStart - 1);

				// LinkProtocol.None adds no prefix, so the url is only symbol-stripped and
				// length-capped.
				result += CreateLinkText(LinkProtocol.None, url, innerText);

				cursor = innerCloseStart + closeTag.Length;
			}
			// Copies the rest after the last link, or the whole text when no tag was found.
			result += text.Substring(cursor, text.Length - cursor);
			return result;
		}
	}
}
