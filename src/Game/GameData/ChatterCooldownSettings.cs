/*
 * Holds the chatter limits for one ChatterEventType: a cooldown, a MaxSimultaneousVO count and a
 * PlayIfOffScreen flag, read from a JSON object. ChatterCooldownSet holds an array of these.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ChatterCooldownSettings : Onyx.GameDataStructure
	{
		public ChatterCooldownSettings()
		{
		}

		public Game.GameData.ChatterEventType ChatterEvent
		{
			get;
			private set;
		}

		public float Cooldown
		{
			get;
			private set;
		}

		public int MaxSimultaneousVO
		{
			get;
			private set;
		}

		public bool PlayIfOffScreen
		{
			get;
			private set;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("ChatterEvent"))
					{
						this.ChatterEvent = (Game.GameData.ChatterEventType)(System.Enum.Parse(typeof(Game.GameData.ChatterEventType), jsonReader.ReadAsString()));
					}
					else if (propertyName.Equals("Cooldown"))
					{
						// The decimal Cooldown is narrowed to float; a JSON null here makes .Value
						// throw InvalidOperationException.
						this.Cooldown = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("MaxSimultaneousVO"))
					{
						this.MaxSimultaneousVO = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("PlayIfOffScreen"))
					{
						// bool.Parse accepts true or false in any letter case and throws on any
						// other text.
						this.PlayIfOffScreen = bool.Parse(jsonReader.ReadAsString());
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
