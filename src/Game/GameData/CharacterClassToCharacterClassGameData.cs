/*
 * Links a CharacterClass enum value to its CharacterClassGameData record. Parse reads the enum
 * name and a GUID, and UpdateReferences later resolves that GUID through the game data provider,
 * falling back to CharacterClassGameData.Empty.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class CharacterClassToCharacterClassGameData : Onyx.GameDataStructure
	{
		public CharacterClassToCharacterClassGameData()
		{
		}

		public Game.GameData.CharacterClass CharacterClass
		{
			get;
			private set;
		}

		public Game.GameData.CharacterClassGameData ClassGameData
		{
			get;
			private set;
		}

		public Guid ClassGameDataID
		{
			get;
			private set;
		}

		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			this.ClassGameData = gameDataManager.GetGameDataObject(ClassGameDataID) as Game.GameData.CharacterClassGameData;
			// The as-cast yields null both for an unknown GUID and for an object of another type;
			// either case ends with the Empty instance.
			if (ClassGameData == null)
			{
				this.ClassGameData = Game.GameData.CharacterClassGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			this.ClassGameData = Game.GameData.CharacterClassGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("CharacterClass"))
					{
						this.CharacterClass = (Game.GameData.CharacterClass)(System.Enum.Parse(typeof(Game.GameData.CharacterClass), jsonReader.ReadAsString()));
					}
					else if (text.Equals("ClassGameDataID"))
					{
						// Without a ClassGameDataID property the ID stays Guid.Empty, and
						// UpdateReferences then looks up that value.
						this.ClassGameDataID = new Guid(jsonReader.ReadAsString());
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
