/*
 * Holds the cape collider set for one race and gender pair, read from a JSON object. The
 * CapeColliders array is handed to Onyx.GameDataObject.ParseArray, which builds the
 * CapeCharacterColliderData entries.
 */
using UnityEngine;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class BodyTypeCapeCharacterColliders : Onyx.GameDataStructure
	{
		public BodyTypeCapeCharacterColliders()
		{
		}

		public Game.GameData.Race Race
		{
			get;
			private set;
		}

		public Game.GameData.Gender Gender
		{
			get;
			private set;
		}

		/// <summary>
		/// Unlike the other properties, this one has a public setter, so code outside Parse can
		/// replace the array.
		/// </summary>
		public Game.GameData.CapeCharacterColliderData[] CapeColliders
		{
			get;set;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("Race"))
					{
						this.Race = (Game.GameData.Race)(System.Enum.Parse(typeof(Game.GameData.Race), jsonReader.ReadAsString()));
					}
					else if (text.Equals("Gender"))
					{
						this.Gender = (Game.GameData.Gender)(System.Enum.Parse(typeof(Game.GameData.Gender), jsonReader.ReadAsString()));
					}
					else if (text.Equals("CapeColliders"))
					{
						// The array stays null when the JSON has no CapeColliders property.
						this.CapeColliders = Onyx.GameDataObject.ParseArray<Game.GameData.CapeCharacterColliderData>(jsonReader);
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
