/*
 * Component with no settings: Parse only moves the reader past each token up to the EndObject that
 * closes this component, and Empty gives one shared instance, created on first use.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;

	public class AIAttackFollowThroughComponent : GameDataComponent
	{
		private static AIAttackFollowThroughComponent s_empty;

		public static AIAttackFollowThroughComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AIAttackFollowThroughComponent();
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
