/*
 * Carries no fields of its own. Parse only advances the reader through one JSON object, ignoring
 * every property name and returning at the first EndObject token. Empty is a lazily created shared
 * instance.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class LinkedEffectAbilityComponent : GameDataComponent
	{
		private static LinkedEffectAbilityComponent s_empty;
		public static LinkedEffectAbilityComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new LinkedEffectAbilityComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
