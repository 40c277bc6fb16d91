// Stands in for the maker's OEICommon: the language list and language codes of the localized folders.
using System;

namespace OEICommon
{
	public enum Language
	{
		ENGLISH,
		FRENCH,
		GERMAN,
		ITALIAN,
		KOREAN,
		POLISH,
		PORTUGUESE,
		RUSSIAN,
		SIMPLIFIED_CHINESE,
		SPANISH
	}

	public static class Localization
	{
		static readonly string[] s_codes = { "en", "fr", "de", "it", "ko", "pl", "pt", "ru", "zh", "es" };

		/// <summary>The language's folder name under exported/localized ("en", "fr", ...).</summary>
		public static string GetLanguageCode(Language language)
		{
			int index = (int)language;
			return index >= 0 && index < s_codes.Length ? s_codes[index] : s_codes[0];
		}
	}
}
