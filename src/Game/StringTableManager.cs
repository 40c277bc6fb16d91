/*
 * Loads the localized string tables and answers their text by table and ID. A table is an XML file
 * (<Entries><Entry><ID/><DefaultText/><FemaleText/></Entry></Entries>) under
 * exported/localized/<language code>/; the game's own tables are named by StringTableType
 * (Text/Game/<type>.stringtable), conversation and chatter tables by their relative path. A table
 * missing in the current language falls back to the default language. Tables load on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Game.GameData;
using UnityEngine;

namespace Game
{
	public static class StringTableManager
	{
		public delegate void LanguageChanged(Language newLanguage);
		public static event LanguageChanged OnLanguageChanged;

		class Entry { public string Default; public string Female; }

		static readonly Dictionary<string, Dictionary<int, Entry>> s_tables = new Dictionary<string, Dictionary<int, Entry>>(StringComparer.OrdinalIgnoreCase);
		static Language s_currentLanguage;

		/// <summary>Shows each string's table and ID beside its text.</summary>
		public static bool StringDebug { get; set; }

		/// <summary>The player character's gender, used for text that addresses the player.</summary>
		public static Gender PlayerGender { get; set; }

		public static Language DefaultLanguage { get { return Localization.DefaultLanguage; } }

		public static Language CurrentLanguage
		{
			get { return s_currentLanguage ?? DefaultLanguage; }
			set
			{
				if (s_currentLanguage == value) return;
				s_currentLanguage = value;
				s_tables.Clear();
				if (OnLanguageChanged != null) OnLanguageChanged(value);
			}
		}

		static List<Language> s_languages;

		/// <summary>The languages whose localized folder is installed (the default language always).</summary>
		public static IList<Language> Languages
		{
			get
			{
				if (s_languages != null) return s_languages;
				s_languages = new List<Language> { DefaultLanguage };
				foreach (OEICommon.Language language in Enum.GetValues(typeof(OEICommon.Language)))
				{
					if (language == DefaultLanguage.EnumLanguage) continue;
					if (Directory.Exists(FileUtility.CombinePath(Application.dataPath, "exported/localized", OEICommon.Localization.GetLanguageCode(language))))
						s_languages.Add(new Language(language, CharsetOf(language), s_steamCodes[(int)language]));
				}
				return s_languages;
			}
		}

		/// <summary>The Steam API's names of the languages, in the order of OEICommon.Language.</summary>
		static readonly string[] s_steamCodes = { "english", "french", "german", "italian", "koreana", "polish", "portuguese", "russian", "schinese", "spanish" };

		static Language.CharacterSet CharsetOf(OEICommon.Language language)
		{
			switch (language)
			{
				case OEICommon.Language.RUSSIAN: return Language.CharacterSet.Cyrillic;
				case OEICommon.Language.KOREAN: return Language.CharacterSet.Hangul;
				case OEICommon.Language.SIMPLIFIED_CHINESE: return Language.CharacterSet.Hanzi;
				default: return Language.CharacterSet.Latin;
			}
		}

		/// <summary>Starts in the language the saved options name (see GameMode.SaveToPrefs), else the default.</summary>
		public static void Init()
		{
			s_tables.Clear();
			string name = PlayerPrefs.GetString("Options.Language", string.Empty);
			foreach (Language language in Languages)
				if (language.Name == name) s_currentLanguage = language;
			LoadStringTable(StringTableType.Gui);
		}

		public static void Cleanup()
		{
			s_tables.Clear();
		}

		public static string GetTableName(StringTableType type)
		{
			return FileUtility.CombinePath("Text", "Game", type.ToString().ToLowerInvariant() + ".stringtable");
		}

		public static void LoadStringTable(StringTableType type) { LoadStringTable(GetTableName(type)); }

		public static void LoadStringTable(string tableName)
		{
			if (string.IsNullOrEmpty(tableName) || s_tables.ContainsKey(tableName)) return;
			var entries = new Dictionary<int, Entry>();
			string path = FindTableFile(tableName);
			if (path != null)
			{
				foreach (XElement e in XDocument.Load(path).Descendants("Entry"))
				{
					int id;
					if (int.TryParse((string)e.Element("ID"), out id))
						entries[id] = new Entry { Default = (string)e.Element("DefaultText") ?? string.Empty, Female = (string)e.Element("FemaleText") };
				}
			}
			s_tables[tableName] = entries;
		}

		public static void UnloadStringTable(string tableName)
		{
			if (tableName != null) s_tables.Remove(tableName);
		}

		static string FindTableFile(string tableName)
		{
			foreach (Language language in new[] { CurrentLanguage, DefaultLanguage })
			{
				if (language == null) continue;
				string path = FileUtility.CombinePath(Application.dataPath, "exported/localized", Localization.GetLanguageCode(language), tableName);
				if (File.Exists(path)) return path;
			}
			return null;
		}

		static Entry Find(string tableName, int id)
		{
			LoadStringTable(tableName);
			Dictionary<int, Entry> table;
			Entry entry;
			return tableName != null && s_tables.TryGetValue(tableName, out table) && table.TryGetValue(id, out entry) ? entry : null;
		}

		public static bool StringExists(StringTableType type, int id) { return Find(GetTableName(type), id) != null; }

		public static string GetText(StringTableType type, int id) { return GetText(GetTableName(type), id, Gender.Neuter); }
		public static string GetText(StringTableType type, int id, Gender gender) { return GetText(GetTableName(type), id, gender); }
		public static string GetText(string tableName, int id) { return GetText(tableName, id, Gender.Neuter); }

		public static string GetText(string tableName, int id, Gender gender)
		{
			if (id < 0) return string.Empty;
			Entry entry = Find(tableName, id);
			string text = entry == null ? "*" + Path.GetFileNameWithoutExtension(tableName) + " " + id + "*"
				: (gender == Gender.Female && !string.IsNullOrEmpty(entry.Female) ? entry.Female : entry.Default);
			return StringDebug ? "[" + Path.GetFileNameWithoutExtension(tableName) + " " + id + "] " + text : text;
		}

		/// <summary>A character's name from the Characters table, in the given gender's form.</summary>
		public static string GetCharacterName(IDisplayName character, Gender gender)
		{
			return character != null ? character.GetName(gender) : string.Empty;
		}
	}
}
