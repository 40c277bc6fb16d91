/*
 * Wraps an integer ID into the Characters string table and fetches its text through
 * Game.StringTableManager, with an overload that takes a gender.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class CharacterDatabaseString : Onyx.GameDataStructure
	{
		public CharacterDatabaseString()
		{
		}

		public int String
		{
			get;
			private set;
		}

		/// <summary>
		/// Always reports the Characters table, which is the table both GetString overloads query.
		/// </summary>
		public Game.StringTableType StringStringTable
		{
			get
			{
				return Game.StringTableType.Characters;
			}
		}

		public string GetString()
		{
			return Game.StringTableManager.GetText(Game.StringTableType.Characters, this.String);
		}

		public string GetString(Game.GameData.Gender gender)
		{
			return Game.StringTableManager.GetText(Game.StringTableType.Characters, this.String, gender);
		}

		protected override void InitEmptyComponent()
		{
			// An empty component gets -1 as its string ID, while an object that neither this
			// method nor Parse has touched keeps 0.
			this.String = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("String"))
					{
						this.String = jsonReader.ReadAsInt32().Value;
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
