/*
 * Holds an array of boon structures that Parse reads from the "Boons" key. This class runs no
 * reference pass.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PoE1GodBoonsComponent : GameDataComponent
	{
		private static PoE1GodBoonsComponent s_empty;

		public PoE1GodBoonsComponent( )
		{
		}

		public static PoE1GodBoonsComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PoE1GodBoonsComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// The setter is public and the array is not copied, so changes made through Empty affect
		/// every caller using it. Nothing here sets it outside Parse.
		/// </summary>
		public PoE1GodBoonStructure[] Boons { get; set; }
		
		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "Boons" ) )
					{
						Boons = GameDataObject.ParseArray<PoE1GodBoonStructure>( jsonReader );
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
