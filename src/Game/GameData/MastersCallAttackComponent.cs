/*
 * Gives a game data component that holds no settings. Parse reads through one JSON object and
 * stores nothing, and Empty is a lazily made, shared instance.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class MastersCallAttackComponent : GameDataComponent
	{
		private static MastersCallAttackComponent s_empty;

		

		public static MastersCallAttackComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new MastersCallAttackComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public override void Parse(JsonTextReader jsonReader)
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
