/*
 * Holds an array of level-scaling rules keyed by expected party size. Parse fills it from JSON,
 * and no reference pass follows.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PartySizeLevelScalingTableComponent : GameDataComponent
	{
		private static PartySizeLevelScalingTableComponent s_empty;

		public PartySizeLevelScalingTableComponent( )
		{
		}

		public static PartySizeLevelScalingTableComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PartySizeLevelScalingTableComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// Nothing in this class sets the array outside Parse, so it stays null when the key is
		/// missing, including on the shared Empty instance.
		/// </summary>
		public LevelScalingRule[] ExpectedPartySizeLevelAdjustments { get; set; }
		
		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "ExpectedPartySizeLevelAdjustments" ) )
					{
						ExpectedPartySizeLevelAdjustments = GameDataObject.ParseArray<LevelScalingRule>( jsonReader );
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
