/*
 * Reads from a JSON object whether a combat move is a retreat. Retreating stays false when the
 * property is absent, and Parse stops at the EndObject that closes the component.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;

	/// <summary>
	/// In Combat Move behaviors move the AI from different states in a combat encounter. Values in this component determine *how* the AI moves.
	/// 
	/// For example, is the AI retreating, advancing past an ally in combat, circling the player, repositioning, etc.
	/// 
	/// </summary>
	public class AICombatMoveComponent : GameDataComponent
	{
		private static AICombatMoveComponent s_empty;

		/// <summary>
		/// Shared default returned to every caller; its Retreating is false, since nothing is
		/// parsed into it.
		/// </summary>
		public static AICombatMoveComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AICombatMoveComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public bool Retreating { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = jsonReader.Value as string;
						if (propertyName.Equals("Retreating"))
						{
							// bool.Parse throws on any text other than true or false.
							Retreating = bool.Parse(jsonReader.ReadAsString());
						}
						break;
					case JsonToken.EndObject:
						return;
				}
			}
		}
	}
}
