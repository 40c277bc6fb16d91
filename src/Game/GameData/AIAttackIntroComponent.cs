/*
 * Reads a single flag, IsSecondaryAttack, from a JSON object and stores no other property. Parsing
 * stops at the component's closing EndObject, and Empty gives a shared instance with the flag
 * false.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;

	public class AIAttackIntroComponent : GameDataComponent
	{
		private static AIAttackIntroComponent s_empty;

		public static AIAttackIntroComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AIAttackIntroComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public bool IsSecondaryAttack { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = jsonReader.Value as string;
						if (propertyName.Equals("IsSecondaryAttack"))
						{
							// bool.Parse accepts "true" or "false" in any case and throws on
							// anything else.
							IsSecondaryAttack = bool.Parse(jsonReader.ReadAsString());
						}
						break;
					case JsonToken.EndObject:
						return;
				}
			}
		}
	}
}
