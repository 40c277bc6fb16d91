/*
 * Reads the IsSecondaryAttack flag from a JSON object and stores nothing else. Parse returns at
 * the closing EndObject, and Empty is a shared default whose flag is false.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;

	public class AICastIntroComponent : GameDataComponent
	{
		private static AICastIntroComponent s_empty;

		public static AICastIntroComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AICastIntroComponent();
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
							// Throws when the value is not "true" or "false", in any case.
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
