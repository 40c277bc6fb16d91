/*
 * Holds the metadata for an exported character and builds it in one of three ways: from a live
 * character GameObject through Update, from a Steam Workshop query's key-value tags, or from a
 * JSON file through Load. The key names written in PrepareContentForSteamUpload and
 * StatLine.SetSteamUploadTags are the same strings the query constructor reads back, so the writer
 * and reader must change together. Exported stats leave out status effects that come from
 * abilities flagged by ShouldRemoveAbility. Display helpers build class titles, search text and
 * the Workshop title. Publishing goes from QueryToUploadToSteam through a confirmation box to
 * UploadToSteam, which hands this object to SteamWorkshopUploader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Steamworks;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Serialized with Json.NET for local files and mirrored into Steam Workshop key-value tags for
	/// published items.
	/// </summary>
	public class CharacterExportMetadata : UserGeneratedContentMetadataBase, IDisplayName
	{
		public int Version = 1;
		public string Name;
		public System.Guid InstanceID;
		/// <summary>
		/// Stored through a game-data converter instead of serializing the whole data object.
		/// </summary>
		[JsonConverter(typeof(GameDataObjectConverter<GameData.SubraceGameData>))]
		public GameData.SubraceGameData Subrace = GameData.SubraceGameData.Empty;
		public GameData.Gender Gender = GameData.Gender.Neuter;
		public StatLine Stats;
		[JsonConverter(typeof(GameDataObjectListConverter<GameData.CharacterClassGameData>))]
		public List<GameData.CharacterClassGameData> Classes = new List<GameData.CharacterClassGameData>();
		public int CharacterLevel;
		public string SmallPortrait;
		public string LargePortrait;
		public bool IsFromCheatGame;

		/// <summary>
		/// New Workshop items default to public visibility.
		/// </summary>
		public override Steamworks.ERemoteStoragePublishedFileVisibility DefaultVisibility
		{
			get { return Steamworks.ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic; }
		}


		/// <summary>
		/// Static and shared by every instance; the same list is passed to SetItemTags on each
		/// upload.
		/// </summary>
		private static List<string> s_workshopTags = new List<string> { "Character" };

		/// <summary>
		/// Runs on every construction path: JSON deserialization, and through chaining from the
		/// GameObject constructor. ContentType is always ExportedCharacter.
		/// </summary>
		public CharacterExportMetadata()
		{
			ContentType = UserGeneratedContentType.ExportedCharacter;
		}

		/// <summary>
		/// Takes the character's persistent ID first, then fills every other field from its
		/// components through Update.
		/// </summary>
		public CharacterExportMetadata(GameObject character)
			: this()
		{
			this.InstanceID = Game.InstanceID.GetObjectID(character);
			Update(character);
		}

		/// <summary>
		/// Rebuilds metadata from one result of a Steam UGC query. If a key is absent, its field
		/// keeps the neutral value set here.
		/// </summary>
		public CharacterExportMetadata(UGCQueryHandle_t queryHandle, uint queryIndex)
			: base(queryHandle, queryIndex)
		{
			this.Version = 1;
			this.Subrace = GameData.SubraceGameData.Empty;
			this.Gender = GameData.Gender.Neuter;
			this.Classes = new List<GameData.CharacterClassGameData>();
			uint numKeyValueTags = SteamUGC.GetQueryUGCNumKeyValueTags(queryHandle, queryIndex);
			// Keys and values are read into buffers of 255. A failed read or a null key skips that
			// tag. Keys not listed in the switch are ignored.
			for (uint kvt = 0; kvt < numKeyValueTags; ++kvt)
			{
				string key, value;
				if (!SteamUGC.GetQueryUGCKeyValueTag(queryHandle, queryIndex, kvt, out key, 255, out value, 255) || (key == null))
				{
					continue;
				}
				switch (key)
				{
					case "name":
						this.Name = value;
						continue;
					case "instanceid":
						this.InstanceID = new System.Guid(value);
						continue;
					// Race is not stored separately. It is reached through Subrace.Race.
					case "race":
						continue;
					case "subrace":
						// A malformed GUID or integer makes the Guid constructor, Enum.Parse or
						// int.Parse throw, and the exception leaves this constructor.
						this.Subrace = ResourceManager.GetGameDataObject<GameData.SubraceGameData>(new System.Guid(value));
						continue;
					case "gender":
						this.Gender = (GameData.Gender)Enum.Parse(typeof(GameData.Gender), value);
						continue;
					case "characterlevel":
						this.CharacterLevel = int.Parse(value);
						continue;
					case "smallportrait":
						this.SmallPortrait = value;
						continue;
					case "largeportrait":
						this.LargePortrait = value;
						continue;
					case "ischeating":
						// Any value other than exactly "0" counts as cheating, including an empty
						// string.
						this.IsFromCheatGame = !String.Equals(value, "0");
						continue;
					// The "class" key can occur several times. Each one appends a class in query
					// order, which preserves the order used by the hybrid title.
					case "class":
						var classObject = ResourceManager.GetGameDataObject<GameData.CharacterClassGameData>(new System.Guid(value));
						this.Classes.Add(classObject);
						continue;
					case "statmight":
						// Stats is a struct field, so assigning its members changes this
						// instance's copy in place.
						this.Stats.Might = int.Parse(value);
						continue;
					case "statdexterity":
						this.Stats.Dexterity = int.Parse(value);
						continue;
					case "statconstitution":
						this.Stats.Constitution = int.Parse(value);
						continue;
					case "statintellect":
						this.Stats.Intellect = int.Parse(value);
						continue;
					case "statperception":
						this.Stats.Perception= int.Parse(value);
						continue;
					case "statresolve":
						this.Stats.Resolve = int.Parse(value);
						continue;
				} //switch
			}//for each key
		}


		public static bool NotShouldRemoveAbility(GenericAbility ability)
		{
			return !ShouldRemoveAbility(ability);
		}

		/// <summary>
		/// An ability counts as removable when AttackUtils says its source is not permanent or when
		/// it was granted by script. StatLine uses this to leave such effects out of exported
		/// attributes.
		/// </summary>
		public static bool ShouldRemoveAbility(GenericAbility ability)
		{
			return AttackUtils.NotIsSourcePermanent(ability) || (ability.Source == GameData.AbilitySource.Script);
		}

		/// <summary>
		/// Needs a CharacterStats component on the character. Can be called again to refresh an
		/// existing instance.
		/// </summary>
		public void Update(GameObject character)
		{
			var stats = character.GetComponent<CharacterStats>();
			Name = stats.GetName();

			Stats = StatLine.GetExportedOnly(stats);

			this.Subrace = stats.SubraceData;
			this.Gender = stats.Gender;

			this.CharacterLevel = stats.GetCharacterLevel();
			// Cleared first so a refresh does not duplicate classes. Entries with an empty class
			// key, or with level data that reports no class, are skipped.
			this.Classes.Clear();
			foreach (var pair in stats.GetAllClassLevelData())
			{
				if (Onyx.DataObject.IsNullOrEmpty(pair.Key))
				{
					continue;
				}

				if (!pair.Value.HasClass())
				{
					continue;
				}

				this.Classes.Add(pair.Key);
			}

			var portrait = character.GetComponent<Portrait>();
			// A character with no Portrait component exports empty paths instead of null.
			this.SmallPortrait = ((portrait != null) ? portrait.TextureSmallPath : String.Empty);
			this.LargePortrait = ((portrait != null) ? portrait.TextureLargePath : String.Empty);

			// False when no AchievementTracker instance exists.
			this.IsFromCheatGame = AchievementTracker.Instance != null && AchievementTracker.Instance.DisableAchievements;
		}

		/// <summary>
		/// Reads the file as UTF-8. The default constructor runs before the stored fields are
		/// applied.
		/// </summary>
		public static CharacterExportMetadata Load(string filename)
		{
			return JsonConvert.DeserializeObject<CharacterExportMetadata>(File.ReadAllText(filename, Encoding.UTF8));
		}

		/// <summary>
		/// Returns the stored name whatever gender is passed in.
		/// </summary>
		public string GetName(GameData.Gender gender)
		{
			return this.Name;
		}

		/// <summary>
		/// Only Small and Large are supported. Medium, or any other style, throws
		/// NotImplementedException.
		/// </summary>
		public string GetPortraitPath(Portrait.Style style)
		{
			switch (style)
			{
				case Portrait.Style.Small:
					return this.SmallPortrait;
				case Portrait.Style.Medium:
					throw new NotImplementedException();
				case Portrait.Style.Large:
					return this.LargePortrait;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// With one class, returns its gender-specific name. With two or more, only the first two
		/// are combined through CharacterProgressionGameData. With none or null, returns an empty
		/// string.
		/// </summary>
		public string GetHybridClassTitle()
		{
			if (Classes != null && Classes.Count > 0)
			{
				if (Classes.Count == 1)
				{
					GameData.CharacterClassGameData classData = this.Classes[0];
					return classData.GetName(Gender);
				}

				GameData.CharacterClassGameData left = this.Classes[0];
				GameData.CharacterClassGameData right = this.Classes[1];

				return GameData.CharacterProgressionGameData.Instance.GetHybridClassTitle(left, right);
			}
			else
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Same choice as GetHybridClassTitle, but puts tinted inline icon tags in front: one icon
		/// for a single class, or two icons in list order for a hybrid.
		/// </summary>
		public string GetHybridClassTitleWithIcons()
		{
			if (Classes != null && Classes.Count > 0)
			{
				if (Classes.Count == 1)
				{
					GameData.CharacterClassGameData classData = this.Classes[0];
					SpriteKey logoImage = classData.GetSpriteIcon();
					return logoImage.GetInlineTagTinted() + " " + classData.GetName(Gender);
				}

				GameData.CharacterClassGameData left = this.Classes[0];
				GameData.CharacterClassGameData right = this.Classes[1];
				SpriteKey leftLogoImage = left.GetSpriteIcon();
				SpriteKey rightLogoImage = right.GetSpriteIcon();

				return leftLogoImage.GetInlineTagTinted() + rightLogoImage.GetInlineTagTinted() + " " + GameData.CharacterProgressionGameData.Instance.GetHybridClassTitle(left, right);
			}
			else
			{
				return String.Empty;
			}
		}


		/// <summary>
		/// Joins name, gender, hybrid title, subrace, race and each class name into one string. For
		/// example, "Ada" with one class becomes "Ada" plus the gender string plus the class name
		/// twice, once from the title and once from the loop. That string is then matched
		/// case-insensitively in the current culture.
		/// </summary>
		public bool FilterMatches(string filter)
		{
			string text = Name + " " + GuiStringTable.GetGenderString(Gender) + " " + GetHybridClassTitle();

			// Subrace and race text are added only when a subrace is set.
			if (!Onyx.DataObject.IsNullOrEmpty(Subrace))
			{
				text = text + " " + Subrace.GetDisplayName(Gender) + " " + Subrace.Race.GetDisplayName(Gender);
			}

			foreach(var classData in Classes)
			{
				text = text + " " + classData.GetDisplayName(Gender);
			}

			return TextUtils.FilterMatches(filter, text, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// The Workshop title is the name followed by a formatted level-and-class phrase, with the
		/// level written as an ordinal.
		/// </summary>
		public override string GetTitle()
		{
			return Name + GuiStringTable.Format(GuiStrings.CHARACTER_SHEET_SHARE_FORM, GuiStringTable.Format(GuiStrings.CHARACTER_SHEET_SHARE_LEVEL, Ordinal.Get(CharacterLevel), GetHybridClassTitle()));
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public override string GetDescription()
		{
			StringBuilder description = new StringBuilder();

			return description.ToString();
		}

		public void QueryToUploadToSteam()
		{
			// Prompts only for metadata whose LoadedStatus is LoadedFromSteamUGC. The text asks
			// whether to update or create, depending on IsSteamItem.
			if (LoadedStatus == Status.LoadedFromSteamUGC)
			{
				var confirmQueryMessage = UI.UIWindowManager.ShowMessageBox(UI.UIMessageBox.ButtonStyle.AcceptCancel, GuiStringTable.GetText(GuiStrings.CHARACTER_SHEET_SHARE), GuiStringTable.GetText(IsSteamItem ? GuiStrings.CHARACTER_SHEET_SHARE_CONFIRM_UPDATE : GuiStrings.CHARACTER_SHEET_SHARE_CONFIRM_CREATE));
				// The upload starts only when the user accepts. Cancelling does nothing.
				confirmQueryMessage.OnDialogAffirmative += this.OnSteamWorkshopPublishConfirm;
			}

		}

		private void OnSteamWorkshopPublishConfirm(UI.UIMessageBox sender)
		{
			UploadToSteam();
		}

		public void UploadToSteam()
		{
			// Checks the status again so direct callers are held to the same condition as the
			// prompt.
			if (LoadedStatus != Status.LoadedFromSteamUGC)
			{
				return;
			}

			string uploadDescription = "Uploading exported character.";
			if (IsSteamItem)
			{
				uploadDescription = "Updating exported character (level " + this.CharacterLevel + ").";
			}

			SteamWorkshopUploader.UploadToSteamWorkshop(this, uploadDescription);
		}

		/// <summary>
		/// Every key is removed before it is added, so updating an existing item replaces old
		/// values instead of adding a second copy. Always returns true.
		/// </summary>
		public override bool PrepareContentForSteamUpload(UGCUpdateHandle_t updateHandle)
		{
			base.PrepareContentForSteamUpload(updateHandle);

			SteamUGC.SetItemTags(updateHandle, s_workshopTags);
			// The preview image is the large portrait, turned into an absolute path.
			SteamUGC.SetItemPreview(updateHandle, ResourceManager.MakeTexturePathAbsolute(this.LargePortrait));

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "name");
			SteamUGC.AddItemKeyValueTag(updateHandle, "name", Name);

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "instanceid");
			SteamUGC.AddItemKeyValueTag(updateHandle, "instanceid", this.InstanceID.ToString());

			Stats.SetSteamUploadTags(updateHandle);

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "race");
			string raceString;
			// If there is no subrace or race, the empty-GUID string is written as a placeholder.
			if ((Subrace != null) && !Onyx.DataObject.IsNullOrEmpty(Subrace.Race))
			{
				raceString = Subrace.Race.ID.ToString();
			}
			else
			{
				raceString = TextUtils.EmptyGuidString;
			}
			SteamUGC.AddItemKeyValueTag(updateHandle, "race", raceString);

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "subrace");
			string subraceString;
			// Subrace defaults to SubraceGameData.Empty rather than null, so this branch normally
			// writes that object's ID.
			if (Subrace != null)
			{
				subraceString = Subrace.ID.ToString();
			}
			else
			{
				subraceString = TextUtils.EmptyGuidString;
			}
			SteamUGC.AddItemKeyValueTag(updateHandle, "subrace", subraceString);

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "gender");
			SteamUGC.AddItemKeyValueTag(updateHandle, "gender", Gender.ToString());

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "characterlevel");
			SteamUGC.AddItemKeyValueTag(updateHandle, "characterlevel", IntUtils.ToStringInvariant(CharacterLevel));

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "smallportrait");
			SteamUGC.AddItemKeyValueTag(updateHandle, "smallportrait", this.SmallPortrait);

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "largeportrait");
			SteamUGC.AddItemKeyValueTag(updateHandle, "largeportrait", this.LargePortrait);

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "ischeating");
			SteamUGC.AddItemKeyValueTag(updateHandle, "ischeating", IsFromCheatGame ? "1" : "0");

			// The old class tags are removed once, then one "class" tag is added per class in list
			// order, matching how the query constructor appends them.
			SteamUGC.RemoveItemKeyValueTags(updateHandle, "class");
			for (int i = 0; i < Classes.Count; ++i)
			{
				SteamUGC.AddItemKeyValueTag(updateHandle, "class", Classes[i].ID.ToString());
			}

			return true;
		}

	}

	/// <summary>
	/// Holds six attribute values. As a struct it is copied on assignment, so changes to a copy do
	/// not reach the metadata's Stats.
	/// </summary>
	public struct StatLine
	{
		public int Might;
		public int Constitution;
		public int Dexterity;
		public int Intellect;
		public int Perception;
		public int Resolve;

		/// <summary>
		/// Uses the fully calculated attributes, with no effect filter.
		/// </summary>
		public StatLine(CharacterStats character)
		{
			this.Might = character.CalculateAttribute(GameData.AttributeType.Might);
			this.Constitution = character.CalculateAttribute(GameData.AttributeType.Constitution);
			this.Dexterity = character.CalculateAttribute(GameData.AttributeType.Dexterity);
			this.Intellect = character.CalculateAttribute(GameData.AttributeType.Intellect);
			this.Perception = character.CalculateAttribute(GameData.AttributeType.Perception);
			this.Resolve = character.CalculateAttribute(GameData.AttributeType.Resolve);
		}

		public static StatLine GetWithoutEquipment(CharacterStats character)
		{
			// The predicate is true for effects that have no Item origin. It is given to
			// CalculateAttribute as the filter so equipment bonuses are left out.
			Predicate<StatusEffectInstance> removeItemsFilter = effect => !effect.HasOriginOfType<Item>();

			var stats = new StatLine
			{
				Might = character.CalculateAttribute(GameData.AttributeType.Might, removeItemsFilter),
				Constitution = character.CalculateAttribute(GameData.AttributeType.Constitution, removeItemsFilter),
				Dexterity = character.CalculateAttribute(GameData.AttributeType.Dexterity, removeItemsFilter),
				Intellect = character.CalculateAttribute(GameData.AttributeType.Intellect, removeItemsFilter),
				Perception = character.CalculateAttribute(GameData.AttributeType.Perception, removeItemsFilter),
				Resolve = character.CalculateAttribute(GameData.AttributeType.Resolve, removeItemsFilter),
			};

			return stats;
		}

		/// <summary>
		/// The filter leaves out effects whose origin ability
		/// CharacterExportMetadata.ShouldRemoveAbility flags, so temporary or scripted boosts are
		/// not exported.
		/// </summary>
		public static StatLine GetExportedOnly(CharacterStats character)
		{
			Predicate<StatusEffectInstance> filter = NotIsRemovedAbility;

			var stats = new StatLine
			{
				Might = character.CalculateAttribute(GameData.AttributeType.Might, filter),
				Constitution = character.CalculateAttribute(GameData.AttributeType.Constitution, filter),
				Dexterity = character.CalculateAttribute(GameData.AttributeType.Dexterity, filter),
				Intellect = character.CalculateAttribute(GameData.AttributeType.Intellect, filter),
				Perception = character.CalculateAttribute(GameData.AttributeType.Perception, filter),
				Resolve = character.CalculateAttribute(GameData.AttributeType.Resolve, filter),
			};

			return stats;
		}

		static bool NotIsRemovedAbility(StatusEffectInstance effect)
		{
			return !IsRemovedAbility(effect);
		}

		/// <summary>
		/// An effect with no GenericAbility origin never counts as removed and is always kept.
		/// </summary>
		static bool IsRemovedAbility(StatusEffectInstance effect)
		{
			var ability = effect.GetOriginOfType<GenericAbility>();
			return ((ability != null) && CharacterExportMetadata.ShouldRemoveAbility(ability));
		}

		/// <summary>
		/// Writes the six attributes as invariant-culture integers under the "stat" keys that the
		/// query constructor parses. Each key is removed before it is added.
		/// </summary>
		public void SetSteamUploadTags(Steamworks.UGCUpdateHandle_t updateHandle)
		{
			SteamUGC.RemoveItemKeyValueTags(updateHandle, "statmight");
			SteamUGC.AddItemKeyValueTag(updateHandle, "statmight", IntUtils.ToStringInvariant(Might));

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "statconstitution");
			SteamUGC.AddItemKeyValueTag(updateHandle, "statconstitution", IntUtils.ToStringInvariant(Constitution));

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "statdexterity");
			SteamUGC.AddItemKeyValueTag(updateHandle, "statdexterity", IntUtils.ToStringInvariant(Dexterity));

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "statintellect");
			SteamUGC.AddItemKeyValueTag(updateHandle, "statintellect", IntUtils.ToStringInvariant(Intellect));

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "statperception");
			SteamUGC.AddItemKeyValueTag(updateHandle, "statperception", IntUtils.ToStringInvariant(Perception));

			SteamUGC.RemoveItemKeyValueTags(updateHandle, "statresolve");
			SteamUGC.AddItemKeyValueTag(updateHandle, "statresolve", IntUtils.ToStringInvariant(Resolve));
		}
	}

}
