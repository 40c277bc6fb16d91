/*
 * Holds one integer setting, MinEnemiesForBonus, read from JSON by Parse and left at 0 if the key
 * is absent.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class OneStandsAloneAbilityComponent : GameDataComponent
	{
		private static OneStandsAloneAbilityComponent s_empty;

		public OneStandsAloneAbilityComponent( )
		{
		}

		public static OneStandsAloneAbilityComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new OneStandsAloneAbilityComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public int MinEnemiesForBonus { get; private set; }

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "MinEnemiesForBonus" ) )
					{
						// ReadAsInt32 returns a nullable int, so a JSON null here makes .Value
						// throw InvalidOperationException instead of storing 0.
						MinEnemiesForBonus = jsonReader.ReadAsInt32().Value;
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
