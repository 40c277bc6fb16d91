/*
 * Holds a list of PlayerUsableScript conditionals that GameDataObject.ParseArray reads from a JSON
 * object. Parse ignores other property names and returns at the component's closing EndObject.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;

	/// <summary>
	/// Party customization conditionals.
	/// </summary>
	public class AICustomizationConditionalsComponent : GameDataComponent
	{
		private static AICustomizationConditionalsComponent s_empty;

		public static AICustomizationConditionalsComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AICustomizationConditionalsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Stays null when the JSON has no Conditionals property, and unlike the other parsed
		/// properties here it has a public setter.
		/// </summary>
		public PlayerUsableScript[] Conditionals { get; set; }
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = jsonReader.Value as string;

						if (propertyName.Equals("Conditionals"))
						{
							this.Conditionals = GameDataObject.ParseArray<PlayerUsableScript>(jsonReader);
						}
						break;
					case JsonToken.EndObject:
						return;
				}
			}
		}
	}
}
