/*
 * Holds the visual settings for a point of interest: its type, several icon paths, an arrow and
 * two display flags. Parse reads each from its matching JSON key, and there is no reference pass.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PointOfInterestVisualDataComponent : GameDataComponent
	{
		private static PointOfInterestVisualDataComponent s_empty;

		public PointOfInterestVisualDataComponent( )
		{
		}

		public static PointOfInterestVisualDataComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PointOfInterestVisualDataComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public PointOfInterestType Type { get; private set; }
		public string Icon { get; private set; }
		public string VisitedIcon { get; private set; }
		public string XPIcon { get; private set; }
		public string Arrow { get; private set; }
		public bool AlwaysShowText { get; private set; }
		public bool UseFriendlyColorForIcon { get; private set; }
		
		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "Type" ) )
					{
						// The type comes in as a string; Enum.Parse matches the member name with
						// case sensitivity, or a numeric string, and throws on unknown text.
						Type = (PointOfInterestType)System.Enum.Parse(typeof( PointOfInterestType ), jsonReader.ReadAsString());
					}
					else if( text.Equals( "Icon" ) )
					{
						Icon = jsonReader.ReadAsString();
					}
					else if( text.Equals( "VisitedIcon" ) )
					{
						VisitedIcon = jsonReader.ReadAsString();
					}
					else if( text.Equals( "XPIcon" ) )
					{
						XPIcon = jsonReader.ReadAsString();
					}
					else if( text.Equals( "Arrow" ) )
					{
						Arrow = jsonReader.ReadAsString();
					}
					else if( text.Equals( "AlwaysShowText" ) )
					{
						// bool.Parse accepts "true" or "false" ignoring case; any other string, or
						// null, throws. The same holds for UseFriendlyColorForIcon.
						AlwaysShowText = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals( "UseFriendlyColorForIcon" ) )
					{
						UseFriendlyColorForIcon = bool.Parse( jsonReader.ReadAsString() );
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
