/*
 * Links a ship duel event type to an entry ID in the ShipDuel string table. GetFormatString looks
 * that entry up, optionally with a gender. InitEmptyComponent sets FormatString to -1 for the
 * empty instance.
 */
using System;
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipDuelEventData : GameDataStructure
	{
		public ShipDuelEventType EventType
		{
			get;
			private set;
		}

		public int FormatString
		{
			get;
			private set;
		}

		/// <summary>
		/// Always returns the ShipDuel table, the same table that both GetFormatString overloads
		/// read from.
		/// </summary>
		public StringTableType FormatStringStringTable
		{
			get
			{
				return StringTableType.ShipDuel;
			}
		}

		public string GetFormatString()
		{
			return StringTableManager.GetText(StringTableType.ShipDuel, FormatString);
		}

		public string GetFormatString(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.ShipDuel, FormatString, gender);
		}

		protected override void InitEmptyComponent()
		{
			FormatString = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string value = jsonReader.Value as string;
					if (value.Equals("EventType"))
					{
						EventType = (ShipDuelEventType)Enum.Parse(typeof(ShipDuelEventType), jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("FormatString"))
					{
						FormatString = jsonReader.ReadAsInt32().Value;
						continue;
					}
				}
				if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
