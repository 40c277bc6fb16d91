/*
 * One language the game can be played in: Name is its folder code under exported/localized ("en"),
 * EnumLanguage its entry in the maker's language list, Charset the script its fonts must draw, and
 * SteamAPICode the name the Steam workshop knows it by.
 */
public class Language
{
	public enum CharacterSet
	{
		Latin,
		Cyrillic,
		Hangul,
		Hanzi
	}

	public string Name { get; private set; }

	public OEICommon.Language EnumLanguage { get; private set; }

	public CharacterSet Charset { get; private set; }

	public string SteamAPICode { get; private set; }

	public Language(OEICommon.Language enumLanguage, CharacterSet charset, string steamAPICode)
	{
		EnumLanguage = enumLanguage;
		Name = OEICommon.Localization.GetLanguageCode(enumLanguage);
		Charset = charset;
		SteamAPICode = steamAPICode;
	}

	public override string ToString()
	{
		return Name;
	}
}
