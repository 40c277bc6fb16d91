/*
 * Component with no stored settings: Parse reads past every token until the EndObject that closes
 * its JSON object, and Empty hands out one shared instance, created on first use.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using UnityEngine;
	using Onyx;

	/// <summary>
	/// Unlike other AI behavior types with a single animation like a shout or flexing, AIBehaviorType:ConsumePotion
	/// consumes the "Cast" -> "Action" states of the first item in the entity's Inventory that is of type Potion
	/// and has a valid Ability.
	/// </summary>
	public class AIConsumePotionComponent : GameDataComponent
	{
		private static AIConsumePotionComponent s_empty;

		public static AIConsumePotionComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AIConsumePotionComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.PropertyName:
						// Property names, and the values after them, are passed over without being
						// stored.
						break;
					case JsonToken.EndObject:
						return;
				}
			}
		}
	}
}
