/*
 * Names a class, a subclass and a class level by GUID in JSON, then resolves those GUIDs to
 * CharacterClassGameData and CharacterSubClassGameData objects. Parse must run before
 * UpdateReferences, because UpdateReferences looks up the IDs that Parse reads. InitEmptyComponent
 * sets both references to their Empty instances.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class CharacterClassData : Onyx.GameDataStructure
	{
		public CharacterClassData()
		{
		}

		public Game.GameData.CharacterClassGameData CharacterClass
		{
			get;
			private set;
		}

		public Guid CharacterClassID
		{
			get;
			private set;
		}

		public Game.GameData.CharacterSubClassGameData CharacterSubClass
		{
			get;
			private set;
		}

		public Guid CharacterSubClassID
		{
			get;
			private set;
		}

		public int ClassLevel
		{
			get;
			private set;
		}

		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			this.CharacterClass = gameDataManager.GetGameDataObject(CharacterClassID) as Game.GameData.CharacterClassGameData;
			// A GUID that is unknown, or that points at an object of another type, leaves the
			// as-cast null, so the Empty instance is used in place of null.
			if (CharacterClass == null)
			{
				this.CharacterClass = Game.GameData.CharacterClassGameData.Empty;
			}
			this.CharacterSubClass = gameDataManager.GetGameDataObject(CharacterSubClassID) as Game.GameData.CharacterSubClassGameData;
			if (CharacterSubClass == null)
			{
				this.CharacterSubClass = Game.GameData.CharacterSubClassGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			this.CharacterClass = Game.GameData.CharacterClassGameData.Empty;
			this.CharacterSubClass = Game.GameData.CharacterSubClassGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("CharacterClassID"))
					{
						// new Guid throws FormatException on a string that is not in GUID form.
						this.CharacterClassID = new Guid(jsonReader.ReadAsString());
					}
					else if (text.Equals("CharacterSubClassID"))
					{
						this.CharacterSubClassID = new Guid(jsonReader.ReadAsString());
					}
					else if (text.Equals("ClassLevel"))
					{
						// ClassLevel stays 0 when the property is absent.
						this.ClassLevel = jsonReader.ReadAsInt32().Value;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
