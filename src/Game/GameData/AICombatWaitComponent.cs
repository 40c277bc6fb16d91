/*
 * Reads two combat wait settings from a JSON object: a flag for waiting a fixed time, and that
 * time. They stay false and 0 when the properties are absent.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;

	public class AICombatWaitComponent : GameDataComponent
	{
		private static AICombatWaitComponent s_empty;

		public static AICombatWaitComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AICombatWaitComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public bool WaitForDuration { get; private set; }

		public float WaitDuration { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = jsonReader.Value as string;
						if (propertyName.Equals("WaitForDuration"))
						{
							WaitForDuration = bool.Parse(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("WaitDuration"))
						{
							// The number is read as a decimal and then narrowed to float; .Value
							// throws when the JSON value is null.
							this.WaitDuration = (float)jsonReader.ReadAsDecimal().Value;
						}
						break;
					case JsonToken.EndObject:
						return;
				}
			}
		}
	}
}
