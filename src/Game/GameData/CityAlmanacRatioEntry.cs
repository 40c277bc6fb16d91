/*
 * Pairs a ratio with a display name held as an integer ID into the Gui string table.
 * GetDisplayName resolves that ID through Game.StringTableManager, with an overload that also
 * passes a gender.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class CityAlmanacRatioEntry : Onyx.GameDataStructure
	{
		public CityAlmanacRatioEntry()
		{
		}

		public int DisplayName
		{
			get;
			private set;
		}

		public Game.StringTableType DisplayNameStringTable
		{
			get
			{
				return Game.StringTableType.Gui;
			}
		}

		public string GetDisplayName()
		{
			return Game.StringTableManager.GetText(Game.StringTableType.Gui, this.DisplayName);
		}

		public string GetDisplayName(Game.GameData.Gender gender)
		{
			return Game.StringTableManager.GetText(Game.StringTableType.Gui, this.DisplayName, gender);
		}

		public float Ratio
		{
			get;
			private set;
		}

		protected override void InitEmptyComponent()
		{
			// -1 marks the display name of an empty component, while an object never given a
			// DisplayName keeps 0.
			this.DisplayName = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("DisplayName"))
					{
						this.DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (text.Equals("Ratio"))
					{
						// Ratio is read as a decimal and narrowed to float.
						this.Ratio = (float)jsonReader.ReadAsDecimal().Value;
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
