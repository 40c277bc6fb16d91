/*
 * The game's side of localization: the language the game starts in, and the folder code of a
 * language under exported/localized, where its string tables and voice manifests are.
 */
public static class Localization
{
	public static readonly Language DefaultLanguage = new Language(OEICommon.Language.ENGLISH, Language.CharacterSet.Latin, "english");

	public static string GetLanguageCode(Language language)
	{
		return language == null ? DefaultLanguage.Name : language.Name;
	}
}
