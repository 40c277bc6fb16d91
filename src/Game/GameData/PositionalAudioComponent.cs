/*
 * Holds audio tuning values for positional sound: occlusion fade rates, a panning parameter name
 * and a listener smoothing rate. Parse reads them from JSON, and any key that is missing leaves 0
 * or null.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PositionalAudioComponent : GameDataComponent
	{
		private static PositionalAudioComponent s_empty;

		public PositionalAudioComponent( )
		{
		}

		public static PositionalAudioComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PositionalAudioComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}


		public float OcclusionFadeInRate { get; private set; }
		public float OcclusionFadeOutRate { get; private set; }
		public string PanningParam { get; private set; }
		public float ListenerPositionSmoothingRate { get; private set; }

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "OcclusionFadeInRate" ) )
					{
						// ReadAsDecimal yields a nullable decimal; .Value throws on JSON null, and
						// the cast to float can round off digits a decimal keeps. For example,
						// 0.1234567891 becomes about 0.1234568.
						OcclusionFadeInRate = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals( "OcclusionFadeOutRate" ) )
					{
						OcclusionFadeOutRate = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals( "PanningParam" ) )
					{
						PanningParam = jsonReader.ReadAsString();
					}
					else if( text.Equals( "ListenerPositionSmoothingRate" ) )
					{
						ListenerPositionSmoothingRate = (float)jsonReader.ReadAsDecimal().Value;
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
