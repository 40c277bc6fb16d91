/*
 * Turns character data into display text for composite format strings such as "{0:Race:icon}", for
 * use as the provider passed to string.Format. GetFormat hands itself out as the ICustomFormatter,
 * and Format splits the format string into a key and an optional specifier, then dispatches to one
 * FormatXxx method per key. Those methods share the GetGender, GetRace and GetSubrace helpers,
 * which cast or type-test the argument. Keys it does not know fall back to the argument's own
 * IFormattable or ToString text. GetLevelDifficultyTag is a separate helper that builds icon tags
 * comparing a character's level with the player's.
 */
using System;
using System.Globalization;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
	public class CharacterFormatProvider : IFormatProvider, ICustomFormatter
	{
		/// <summary>
		/// Holds no state, so one shared instance serves every call.
		/// </summary>
		public static readonly CharacterFormatProvider Instance = new CharacterFormatProvider();

		/// <summary>
		/// Returning this only for ICustomFormatter is what makes string.Format route each format
		/// item through Format; any other request gets null.
		/// </summary>
		public object GetFormat(Type formatType)
		{
			if (formatType == typeof(ICustomFormatter))
			{
				return this;
			}
			return null;
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (format == null)
			{
				format = string.Empty;
			}
			// Only the first two parts are read, so "Race:icon" gives key "RACE" and specifier
			// "icon", while a third part such as in "Race:icon:x" is ignored. A format with no
			// colon gives an empty specifier, which each FormatXxx method treats as its default
			// text.
			string[] array = format.Split(':');
			string specifier = ((array.Length >= 2) ? array[1] : string.Empty);
			// Uppercasing makes the key case-insensitive ("race", "Race" and "RACE" all match).
			// The specifier keeps its case.
			string key = array[0].ToUpperInvariant();
			switch (key)
			{
			case "NAME":
				return FormatName(arg, specifier);
			case "GENDER":
				return FormatGender(arg, specifier);
			case "CHARACTERLEVEL":
				return FormatCharacterLevel(arg, specifier);
			case "CLASSTITLE":
				return FormatClassTitle(arg, specifier);
			case "RACE":
				return FormatRace(arg, specifier);
			case "SUBRACE":
				return FormatSubrace(arg, specifier);
			case "SUBRACEORRACE":
				return FormatSubraceOrRace(arg, specifier);
			case "CULTURE":
				return FormatCulture(arg, specifier);
			case "BACKGROUND":
				return FormatBackground(arg, specifier);
			}
			// Gets the whole original format string, so "N:2" reaches the argument unchanged. A
			// null format reaches it as an empty string.
			return HandleOtherFormats(format, arg);
		}

		public string FormatName(object arg, string specifier = "")
		{
			if (string.IsNullOrEmpty(specifier))
			{
				// Needs arg to implement IDisplayName and IGender, or the casts throw
				// InvalidCastException.
				return ((IDisplayName)arg).GetName(GetGender(arg));
			}
			throw new NotImplementedException("CharacterFormatProvider: Name specifier: '" + specifier + "'.");
		}

		public string FormatGender(object arg, string specifier = "")
		{
			if (string.IsNullOrEmpty(specifier))
			{
				return GuiStringTable.GetGenderString(GetGender(arg));
			}
			if (StringUtility.EqualOrdinal(specifier, "icon", true))
			{
				// Only Male and Female have icons. Any other gender value yields an empty string
				// rather than an exception.
				switch (GetGender(arg))
				{
				case GameData.Gender.Male:
					return TextTagging.CreateTintedSpriteTag("Gender_Male_L");
				case GameData.Gender.Female:
					return TextTagging.CreateTintedSpriteTag("Gender_Female_L");
				default:
					return string.Empty;
				}
			}
			throw new NotImplementedException("CharacterFormatProvider: Name specifier: '" + specifier + "'.");
		}

		public string FormatCharacterLevel(object arg, string specifier = "")
		{
			// While this flag is set, the level of any Component that is not an active party
			// member is replaced by GuiStringTable's substitute string before the specifier is
			// even checked. Arguments that are not Components always show their real level.
			if (GodChallengeGameData.DoObfuscateNumbers)
			{
				Component component = arg as Component;
				if (component != null && !PartyManager.Instance.IsActivePartyMember(component))
				{
					return GuiStringTable.ObfuscatedValue();
				}
			}
			if (string.IsNullOrEmpty(specifier))
			{
				return IHasCharacterClassesUtility.GetCharacterLevel((IHasCharacterClasses)arg).ToStringLocal();
			}
			if (StringUtility.EqualOrdinal(specifier, "ordinal", true))
			{
				// Ordinal.Get receives the level as a number, for example 3 for a third-level
				// character.
				return Ordinal.Get(IHasCharacterClassesUtility.GetCharacterLevel((IHasCharacterClasses)arg));
			}
			throw new NotImplementedException("CharacterFormatProvider: CharacterLevel specifier: '" + specifier + "'.");
		}

		public string FormatClassTitle(object arg, string specifier = "")
		{
			if (string.IsNullOrEmpty(specifier))
			{
				return GuiStringTable.GetText(IHasCharacterClassesUtility.GetClassTitleStringID((IHasCharacterClasses)arg), GetGender(arg));
			}
			throw new NotImplementedException("CharacterFormatProvider: ClassTitle specifier: '" + specifier + "'.");
		}

		public string FormatSubraceOrRace(object arg, string specifier = "")
		{
			if (string.IsNullOrEmpty(specifier))
			{
				GameData.Gender gender = GetGender(arg);
				RaceGameData race = GetRace(arg);
				SubraceGameData subrace = GetSubrace(arg);
				// Uses the subrace when DataObject.IsNullOrEmpty says one is set, and otherwise
				// falls back to the race. Both lookups run first, so an unsupported argument type
				// throws even when a subrace would have been used.
				return (!DataObject.IsNullOrEmpty(subrace)) ? GameDataUtility.AddGameDataLink(subrace, subrace.GetDisplayName(gender)) : GameDataUtility.AddGameDataLink(race, race.GetDisplayName(gender));
			}
			throw new NotImplementedException("CharacterFormatProvider: SubraceOrRace specifier: '" + specifier + "'.");
		}

		public string FormatRace(object arg, string specifier = "")
		{
			if (string.IsNullOrEmpty(specifier))
			{
				GameData.Gender gender = GetGender(arg);
				RaceGameData race = GetRace(arg);
				return GameDataUtility.AddGameDataLink(race, race.GetDisplayName(gender));
			}
			if (StringUtility.EqualOrdinal(specifier, "icon", true))
			{
				return TextTagging.CreateTintedSpriteTag(GetRace(arg).GetSpriteIcon().SpriteName);
			}
			throw new NotImplementedException("CharacterFormatProvider: Race specifier: '" + specifier + "'.");
		}

		/// <summary>
		/// Supports exactly three argument types. A null arg fails every type test and then throws
		/// NullReferenceException on arg.GetType() instead of the ArgumentException.
		/// </summary>
		private RaceGameData GetRace(object arg)
		{
			if (arg is CharacterStats)
			{
				return ((CharacterStats)arg).RaceData;
			}
			if (arg is CharacterStatsGameData)
			{
				return ((CharacterStatsGameData)arg).Race;
			}
			if (arg is Game.UI.CharacterCreationCharacter)
			{
				return ((Game.UI.CharacterCreationCharacter)arg).Race;
			}
			throw new ArgumentException("CharacterFormatProvider: argument of type '" + arg.GetType().Name + "' not supported.");
		}

		public string FormatSubrace(object arg, string specifier = "")
		{
			if (string.IsNullOrEmpty(specifier))
			{
				GameData.Gender gender = GetGender(arg);
				SubraceGameData subrace = GetSubrace(arg);
				return GameDataUtility.AddGameDataLink(subrace, subrace.GetDisplayName(gender));
			}
			throw new NotImplementedException("CharacterFormatProvider: Race specifier: '" + specifier + "'.");
		}

		private SubraceGameData GetSubrace(object arg)
		{
			if (arg is CharacterStats)
			{
				return ((CharacterStats)arg).SubraceData;
			}
			if (arg is CharacterStatsGameData)
			{
				return ((CharacterStatsGameData)arg).Subrace;
			}
			if (arg is Game.UI.CharacterCreationCharacter)
			{
				return ((Game.UI.CharacterCreationCharacter)arg).Subrace;
			}
			throw new ArgumentException("CharacterFormatProvider: argument of type '" + arg.GetType().Name + "' not supported.");
		}

		public string FormatCulture(object arg, string specifier = "")
		{
			// Selects the culture by argument type before looking at the specifier, so an
			// unsupported type throws even for a specifier that would otherwise be rejected.
			CultureGameData cultureGameData;
			if (arg is CharacterStats)
			{
				cultureGameData = ((CharacterStats)arg).Culture;
			}
			else if (arg is CharacterStatsGameData)
			{
				cultureGameData = ((CharacterStatsGameData)arg).Culture;
			}
			else
			{
				if (!(arg is Game.UI.CharacterCreationCharacter))
				{
					throw new ArgumentException("CharacterFormatProvider: argument of type '" + arg.GetType().Name + "' not supported.");
				}
				cultureGameData = ((Game.UI.CharacterCreationCharacter)arg).Culture;
			}
			if (string.IsNullOrEmpty(specifier))
			{
				GameData.Gender gender = GetGender(arg);
				return GameDataUtility.AddGameDataLink(cultureGameData, cultureGameData.GetDisplayName(gender));
			}
			if (StringUtility.EqualOrdinal(specifier, "icon", true))
			{
				return TextTagging.CreateTintedSpriteTag(cultureGameData.GetSpriteIcon().SpriteName);
			}
			throw new NotImplementedException("CharacterFormatProvider: Culture specifier: '" + specifier + "'.");
		}

		public string FormatBackground(object arg, string specifier = "")
		{
			// Uses the same three-type dispatch as FormatCulture, applied here to the character's
			// background.
			BackgroundGameData backgroundGameData;
			if (arg is CharacterStats)
			{
				backgroundGameData = ((CharacterStats)arg).Background;
			}
			else if (arg is CharacterStatsGameData)
			{
				backgroundGameData = ((CharacterStatsGameData)arg).Background;
			}
			else
			{
				if (!(arg is Game.UI.CharacterCreationCharacter))
				{
					throw new ArgumentException("CharacterFormatProvider: argument of type '" + arg.GetType().Name + "' not supported.");
				}
				backgroundGameData = ((Game.UI.CharacterCreationCharacter)arg).Background;
			}
			if (string.IsNullOrEmpty(specifier))
			{
				GameData.Gender gender = GetGender(arg);
				return GameDataUtility.AddGameDataLink(backgroundGameData, backgroundGameData.GetDisplayName(gender));
			}
			if (StringUtility.EqualOrdinal(specifier, "icon", true))
			{
				return TextTagging.CreateTintedSpriteTag(backgroundGameData.GetSpriteIcon().SpriteName);
			}
			throw new NotImplementedException("CharacterFormatProvider: Background specifier: '" + specifier + "'.");
		}

		private GameData.Gender GetGender(object arg)
		{
			// Every gender-aware formatter goes through this cast, so the argument must implement
			// IGender.
			return ((IGender)arg).Gender;
		}

		/// <summary>
		/// When arg implements IFormattable, such as an int, the format is applied with the current
		/// culture. Any other non-null value gives its ToString, and null gives an empty string.
		/// </summary>
		private string HandleOtherFormats(string format, object arg)
		{
			if (arg is IFormattable)
			{
				return ((IFormattable)arg).ToString(format, CultureInfo.CurrentCulture);
			}
			if (arg != null)
			{
				return arg.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// The argument's level and the player character's level are both passed to the combat
		/// settings, which pick an icon set. The icon's sprite tag is repeated NumIcons times, so
		/// NumIcons 3 gives three identical tags in a row. The result is empty when the player has
		/// no CharacterStats, when no icon set applies, or when NumIcons is 0.
		/// </summary>
		public string GetLevelDifficultyTag(object arg)
		{
			int characterLevel = IHasCharacterClassesUtility.GetCharacterLevel((IHasCharacterClasses)arg);
			CharacterStats component = ComponentUtils.GetComponent<CharacterStats>(GameState.PlayerCharacter);
			if (component != null)
			{
				LevelDifficultyIcons difficultyIcons = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetDifficultyIcons(component.Level, characterLevel);
				if (difficultyIcons != null)
				{
					string text = string.Empty;
					for (int i = 0; i < difficultyIcons.NumIcons; i++)
					{
						text += TextTagging.CreateSpriteTag(difficultyIcons.IconName);
					}
					return text;
				}
			}
			return string.Empty;
		}
	}
}
