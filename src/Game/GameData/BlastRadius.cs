/*
 * Reads one blast entry, a BlastSize enum name paired with a float radius, from a JSON object.
 * Parse consumes tokens until the object's closing brace.
 */
using Newtonsoft.Json;

namespace Game.GameData
{
	public class BlastRadius : Onyx.GameDataStructure
	{
		public BlastRadius()
		{
		}

		public BlastSize Size
		{
			get;
			private set;
		}

		public float Radius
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
					string text = jsonReader.Value as string;
					if (text.Equals("Size"))
					{
						// This Enum.Parse overload is case-sensitive and throws ArgumentException
						// for a name that BlastSize does not define.
						this.Size = (BlastSize)System.Enum.Parse(typeof(BlastSize), jsonReader.ReadAsString());
					}
					else if (text.Equals("Radius"))
					{
						this.Radius = (float)jsonReader.ReadAsDecimal().Value;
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
