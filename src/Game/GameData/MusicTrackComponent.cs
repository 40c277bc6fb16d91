/*
 * Reads a single Track string from a JSON object and offers a lazily built shared Empty instance;
 * this class does not assign Track on that instance.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class MusicTrackComponent : GameDataComponent
	{
		public MusicTrackComponent()
		{
		}

		public static MusicTrackComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new MusicTrackComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public String Track
		{
			get;
			private set;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "Track" ) )
					{
						// ReadAsString returns null for a JSON null, so Track can be null after
						// parsing, just as it is when the key is absent.
						this.Track = jsonReader.ReadAsString();
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static MusicTrackComponent s_empty;
	}

}
