/*
 * Groups chatter cooldown settings under a display name, along with a MaxSimultaneousVOInGroup
 * count for the group. The ChatterEvents array is built from JSON by
 * Onyx.GameDataObject.ParseArray into ChatterCooldownSettings items.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ChatterCooldownSet : Onyx.GameDataStructure
	{
		public ChatterCooldownSet()
		{
		}

		public string DisplayName
		{
			get;
			private set;
		}

		public int MaxSimultaneousVOInGroup
		{
			get;
			private set;
		}

		/// <summary>
		/// The setter is public, unlike the other properties, so the array can be swapped after
		/// parsing.
		/// </summary>
		public Game.GameData.ChatterCooldownSettings[] ChatterEvents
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
					if (text.Equals("DisplayName"))
					{
						this.DisplayName = jsonReader.ReadAsString();
					}
					else if (text.Equals("MaxSimultaneousVOInGroup"))
					{
						this.MaxSimultaneousVOInGroup = jsonReader.ReadAsInt32().Value;
					}
					else if (text.Equals("ChatterEvents"))
					{
						this.ChatterEvents = Onyx.GameDataObject.ParseArray<Game.GameData.ChatterCooldownSettings>(jsonReader);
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
