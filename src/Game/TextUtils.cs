/*
 * Text helpers for the game's display strings: joins that skip empty parts, signed bonuses,
 * percentages, distances and ranges, singular or plural string IDs, search-filter matching, and
 * number hiding for the challenge that conceals numbers (GodChallengeGameData.DoObfuscateNumbers).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Game.GameData;
using Onyx;

namespace Game
{
	public static class TextUtils
	{
		public static readonly string EmptyGuidString = Guid.Empty.ToString();

		public static CultureInfo CurrentCulture { get { return CultureInfo.CurrentCulture; } }

		/// <summary>Joins the parts that are not empty.</summary>
		public static string Join(this string separator, params string[] parts)
		{
			return Join(separator, parts, true, false);
		}

		public static string Join(string separator, IEnumerable<string> parts, bool skipEmpty = true, bool skipDuplicates = false)
		{
			return FuncJoin(s => s, parts, separator, skipEmpty, skipDuplicates);
		}

		public static string FuncJoin<T>(Func<T, string> func, IEnumerable<T> items, string separator)
		{
			return FuncJoin(func, items, separator, false, false);
		}

		public static string FuncJoin<T>(Func<T, string> func, IEnumerable<T> items, string separator, bool skipEmpty)
		{
			return FuncJoin(func, items, separator, skipEmpty, false);
		}

		public static string FuncJoin<T>(Func<T, string> func, IEnumerable<T> items, string separator, bool skipEmpty, bool skipDuplicates)
		{
			if (items == null) return string.Empty;
			var builder = new StringBuilder();
			var seen = skipDuplicates ? new HashSet<string>() : null;
			bool first = true;
			foreach (T item in items)
			{
				string text = func(item);
				if (skipEmpty && string.IsNullOrEmpty(text)) continue;
				if (seen != null && !seen.Add(text ?? string.Empty)) continue;
				if (!first) builder.Append(separator);
				builder.Append(text);
				first = false;
			}
			return builder.ToString();
		}

		/// <summary>Formats a and b with the joiner format, or gives the one that is not empty.</summary>
		public static string JoinFormat(string joinerFormat, string a, string b)
		{
			if (string.IsNullOrEmpty(a)) return b ?? string.Empty;
			if (string.IsNullOrEmpty(b)) return a;
			return StringUtility.Format(joinerFormat, a, b);
		}

		public static string NumberBonus(float value) { return NumberBonus(value, "#0.#"); }

		public static string NumberBonus(float value, string format)
		{
			return (value >= 0f ? "+" : "-") + GuiStringTable.Obfuscate(System.Math.Abs(value), format);
		}

		public static string MultiplierAsPercentBonus(float multiplier)
		{
			return MultiplierAsPercentBonusNoPercentSign(multiplier) + "%";
		}

		public static string MultiplierAsPercentBonusNoPercentSign(float multiplier)
		{
			return NumberBonus((multiplier - 1f) * 100f, "#0");
		}

		public static string RatioAsPercent(float ratio)
		{
			return GuiStringTable.Obfuscate(ratio * 100f, "#0") + "%";
		}

		public static string FormatDistance(float meters)
		{
			return GuiStringTable.Format(1533, GuiStringTable.Obfuscate(meters, "#0.#"));
		}

		public static string FormatDistanceBonus(float meters)
		{
			return (meters >= 0f ? "+" : "-") + FormatDistance(System.Math.Abs(meters));
		}

		public static string FormatRange(float min, float max, string format)
		{
			if (min == max) return GuiStringTable.Obfuscate(min, format);
			return GuiStringTable.Obfuscate(min, format) + "-" + GuiStringTable.Obfuscate(max, format);
		}

		/// <summary>The breakdown's total, or its range, in the breakdown's own format.</summary>
		public static string FormatBase(StatBreakdown breakdown)
		{
			return FormatBase(breakdown, breakdown.FormatValue);
		}

		public static string FormatBase(StatBreakdown breakdown, Func<float, string> format)
		{
			Range1D range = breakdown.TotalRange;
			return range.Min == range.Max ? format(range.Min) : format(range.Min) + "-" + format(range.Max);
		}

		/// <summary>The singular string's ID when the count is one, else the plural's.</summary>
		public static int SwitchPlural<T>(int singularId, int pluralId, T count) where T : IConvertible
		{
			return Convert.ToDouble(count, CultureInfo.InvariantCulture) == 1.0 ? singularId : pluralId;
		}

		public static string GetQuantityStringObfuscate(int quantity)
		{
			return GuiStringTable.Obfuscate(quantity);
		}

		/// <summary>Replaces every number in the text with the hidden-value mark while numbers are hidden.</summary>
		public static string ObfuscateNumbers(string text)
		{
			if (string.IsNullOrEmpty(text) || !GodChallengeGameData.DoObfuscateNumbers) return text;
			return Regex.Replace(text, @"\d+([.,]\d+)?", GuiStringTable.ObfuscatedValue());
		}

		/// <summary>True when every word of the filter occurs in the text; an empty filter matches everything.</summary>
		public static bool FilterMatches(string filter, string text)
		{
			return FilterMatches(filter, text, StringComparison.CurrentCultureIgnoreCase);
		}

		public static bool FilterMatches(string filter, string text, StringComparison comparison)
		{
			return FilterMatches(string.IsNullOrEmpty(filter) ? new string[0] : filter.Split(' '), text, comparison);
		}

		public static bool FilterMatches(string[] filters, string text, StringComparison comparison)
		{
			foreach (string word in filters)
			{
				if (string.IsNullOrWhiteSpace(word)) continue;
				if (text == null || text.IndexOf(word, comparison) < 0) return false;
			}
			return true;
		}

		/// <summary>Escapes the characters that break a file or web address: spaces and '#'.</summary>
		public static string LiteEscapeUrl(string url)
		{
			return url.Replace("%", "%25").Replace(" ", "%20").Replace("#", "%23");
		}

		/// <summary>An inline icon that links to the tooltip of the data object it shows.</summary>
		public static string GetTooltippedIcon(string spriteName, IAbilityTooltipContent content, Gender gender)
		{
			string sprite = TextTagging.CreateSpriteTag(spriteName);
			DataObject data = content as DataObject;
			return data != null ? TextTagging.CreateLinkText(TextTagging.LinkProtocol.GameData, data.ID.ToString(), sprite) : sprite;
		}

		/// <summary>The object's name, linked to its tooltip when it is a data object and links are wanted.</summary>
		public static string GetNameOrTooltippedIcon(IDisplayName displayName, bool link, Gender gender)
		{
			string name = displayName.GetName(gender);
			DataObject data = displayName as DataObject;
			return link && data != null ? TextTagging.CreateLinkText(TextTagging.LinkProtocol.GameData, data.ID.ToString(), name) : name;
		}

		/// <summary>The tag shown before a dialogue choice that checks a stat, e.g. "[Might 12]".</summary>
		public static string GetAttributeCheckContent(StatCheck check)
		{
			return "[" + check.StatName + " " + GuiStringTable.Obfuscate(check.Target) + (check.IsAssisted ? "*" : string.Empty) + "]";
		}
	}
}
