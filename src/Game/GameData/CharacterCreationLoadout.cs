/*
 * Describes a starting loadout offered at character creation: an equipment set, a culture and a
 * list of required classes. Parse stores each of these as GUIDs, and UpdateReferences turns them
 * into game data objects. IsValidForCharacter decides whether a character qualifies, and
 * GetPriority returns how many classes the loadout lists.
 */
using System;
using Onyx;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class CharacterCreationLoadout : Onyx.GameDataStructure
	{
		public CharacterCreationLoadout()
		{
		}

		public Game.GameData.EquipmentSetData Equipment
		{
			get;
			private set;
		}

		public Guid EquipmentID
		{
			get;
			private set;
		}

		public List<Game.GameData.CharacterClassGameData> Classes
		{
			get;
			private set;
		}

		public List<Guid> ClassesIDs
		{
			get;
			private set;
		}

		public Game.GameData.CultureGameData Culture
		{
			get;
			private set;
		}

		public Guid CultureID
		{
			get;
			private set;
		}

		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			this.Equipment = gameDataManager.GetGameDataObject(EquipmentID) as Game.GameData.EquipmentSetData;
			if (Equipment == null)
			{
				this.Equipment = Game.GameData.EquipmentSetData.Empty;
			}
			this.Culture = gameDataManager.GetGameDataObject(CultureID) as Game.GameData.CultureGameData;
			if (Culture == null)
			{
				this.Culture = Game.GameData.CultureGameData.Empty;
			}
			// Classes is rebuilt on each call and gets exactly one entry per ID, with Empty
			// standing in both for Guid.Empty and for lookups that fail. For example, IDs {A,
			// Guid.Empty, B} with B unknown give [A's class, Empty, Empty]. A null ClassesIDs
			// leaves the list empty.
			this.Classes = new List<Game.GameData.CharacterClassGameData>();
			if (this.ClassesIDs != null)
			{
				for (int i = 0; i < this.ClassesIDs.Count; i++)
				{
					if (this.ClassesIDs[i] != Guid.Empty)
					{
						Game.GameData.CharacterClassGameData characterClassGameData = gameDataManager.GetGameDataObject(this.ClassesIDs[i]) as Game.GameData.CharacterClassGameData;
						if (characterClassGameData != null)
						{
							this.Classes.Add(characterClassGameData);
						}
						else
						{
							this.Classes.Add(Game.GameData.CharacterClassGameData.Empty);
						}
					}
					else
					{
						this.Classes.Add(Game.GameData.CharacterClassGameData.Empty);
					}
				}
			}
		}

		protected override void InitEmptyComponent()
		{
			this.Equipment = Game.GameData.EquipmentSetData.Empty;
			this.Culture = Game.GameData.CultureGameData.Empty;
			this.Classes = new List<Game.GameData.CharacterClassGameData>();
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("EquipmentID"))
					{
						this.EquipmentID = new Guid(jsonReader.ReadAsString());
					}
					else if (text.Equals("ClassesIDs"))
					{
						this.ClassesIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (text.Equals("CultureID"))
					{
						this.CultureID = new Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}

		public bool IsValidForCharacter(Game.CharacterStats.CoreData character)
		{
			// Returns false at once when Culture differs, as an Onyx.DataObject, from
			// UICharacterCreationEnumSetter.s_PendingCulture, or when either one is null or empty
			// by Onyx.DataObject.IsNullOrEmpty.
			if (Culture != UI.UICharacterCreationEnumSetter.s_PendingCulture || Onyx.DataObject.IsNullOrEmpty(Game.UI.UICharacterCreationEnumSetter.s_PendingCulture) || Onyx.DataObject.IsNullOrEmpty(this.Culture))
			{
				return false;
			}
			// Every entry in Classes, Empty placeholders included, is passed to HasClass. One
			// class the character lacks makes the loadout invalid, and an empty list passes.
			for (int i = 0; i < this.Classes.Count; i++)
			{
				if (!Game.IHasCharacterClassesUtility.HasClass(character, this.Classes[i]))
				{
					return false;
				}
			}
			return true;
		}

		public int GetPriority()
		{
			// The count includes Empty placeholders, so two IDs of which one is Guid.Empty still
			// give 2. Classes must already be set by UpdateReferences or InitEmptyComponent.
			return this.Classes.Count;
		}
	}
}
