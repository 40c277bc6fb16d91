/*
 * Describes a bouncing attack (bounce count, multiplier, range, delay and four targeting flags)
 * read from a JSON object, with each field set only when its property name appears.
 */
using Newtonsoft.Json;

namespace Game.GameData
{
	public class BounceAttackData : Onyx.GameDataStructure
	{
		public BounceAttackData()
		{
		}

		public int Bounces
		{
			get;
			private set;
		}

		public float Multiplier
		{
			get;
			private set;
		}

		public float Range
		{
			get;
			private set;
		}

		public bool InRangeOrder
		{
			get;
			private set;
		}

		public bool NoRepeatTargets
		{
			get;
			private set;
		}

		public bool AlwaysBounceAtEnemies
		{
			get;
			private set;
		}

		public float Delay
		{
			get;
			private set;
		}

		public bool NeverBounce
		{
			get;
			private set;
		}

		/// <summary>
		/// Properties absent from the JSON keep their defaults: zero for numbers and false for
		/// flags.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("Bounces"))
					{
						// ReadAsInt32 returns a nullable int, so taking .Value throws
						// InvalidOperationException when the JSON value is null.
						this.Bounces = jsonReader.ReadAsInt32().Value;
					}
					else if (text.Equals("Multiplier"))
					{
						// The decimal is narrowed to float, so a value with more precision than a
						// float can hold is rounded.
						this.Multiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("Range"))
					{
						this.Range = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("InRangeOrder"))
					{
						// bool.Parse accepts true or false in any letter case and throws for any
						// other text.
						this.InRangeOrder = bool.Parse(jsonReader.ReadAsString());
					}
					else if (text.Equals("NoRepeatTargets"))
					{
						this.NoRepeatTargets = bool.Parse(jsonReader.ReadAsString());
					}
					else if (text.Equals("AlwaysBounceAtEnemies"))
					{
						this.AlwaysBounceAtEnemies = bool.Parse(jsonReader.ReadAsString());
					}
					else if (text.Equals("Delay"))
					{
						this.Delay = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("NeverBounce"))
					{
						this.NeverBounce = bool.Parse(jsonReader.ReadAsString());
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
