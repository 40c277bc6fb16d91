/*
 * Component with no stored settings: Parse skips tokens until the EndObject that closes its JSON
 * object, and Empty gives one shared instance, created on first use.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using UnityEngine;
	using Onyx;

	public class AICowerComponent : GameDataComponent
	{
		private static AICowerComponent s_empty;

		public static AICowerComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AICowerComponent();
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
						break;
					case JsonToken.EndObject:
						return;
				}
			}
		}
	}
}
