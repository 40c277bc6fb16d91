/*
 * Game data component holding four integer wound settings read from JSON: two damage conversion
 * percentages, a maximum wound count and a threshold. Parse reads property tokens until the end of
 * the current object and ignores names it does not know. Properties absent from the JSON keep
 * their default of 0. Empty is a lazily created instance shared by all callers.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WoundsTraitAbilityCompoent : GameDataComponent
	{
		public WoundsTraitAbilityCompoent()
		{
		}

		private static WoundsTraitAbilityCompoent s_empty;
		public static WoundsTraitAbilityCompoent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WoundsTraitAbilityCompoent();
					// The placeholder is initialized once and then reused; its four values stay at
					// 0 because Parse is never run on it.
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public int WoundDamageConversionPercent
		{
			get;
			private set;
		}

		public int OutgoingWoundDamageConversionPercent
		{
			get;
			private set;
		}

		public int WoundNumberMax
		{
			get;
			private set;
		}

		public int WoundThreshold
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
					// Property names are matched exactly and case-sensitively by Equals.
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("WoundDamageConversionPercent"))
					{
						// ReadAsInt32 returns a nullable int, and .Value throws
						// InvalidOperationException when the JSON value is null.
						WoundDamageConversionPercent = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("OutgoingWoundDamageConversionPercent"))
					{
						OutgoingWoundDamageConversionPercent = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("WoundNumberMax"))
					{
						WoundNumberMax = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("WoundThreshold"))
					{
						WoundThreshold = jsonReader.ReadAsInt32().Value;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Stops at the first EndObject token, leaving the reader positioned just after
					// this component's object.
					break;
				}
			}
		}
	}
}
