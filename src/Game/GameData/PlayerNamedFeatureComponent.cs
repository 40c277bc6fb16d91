/*
 * Reads a JSON object that has no fields to keep: Parse steps past every property and stops at the
 * closing brace.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PlayerNamedFeatureComponent : GameDataComponent
	{
		private static PlayerNamedFeatureComponent s_empty;

		public PlayerNamedFeatureComponent( )
		{
		}

		public static PlayerNamedFeatureComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PlayerNamedFeatureComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// Every property name is skipped, so no data is kept, but the reader still advances to the
		/// end of this object.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
