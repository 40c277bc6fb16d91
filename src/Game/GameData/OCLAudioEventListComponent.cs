/*
 * Holds four audio event names, for open, close, locked and unlocked, read as strings from one
 * JSON object. A name missing from the JSON stays null, and a JSON null value also gives null. The
 * shared Empty instance relies on the base InitEmptyComponent, since this class does not override
 * it.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class OCLAudioEventListComponent : GameDataComponent
	{
		public OCLAudioEventListComponent()
		{
		}

		public static OCLAudioEventListComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new OCLAudioEventListComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public String OpenAudioEvent
		{
			get;
			private set;
		}

		public String CloseAudioEvent
		{
			get;
			private set;
		}

		public String LockedAudioEvent
		{
			get;
			private set;
		}
		public String UnlockedAudioEvent
		{
			get;
			private set;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			// Reads tokens until the closing EndObject or the end of input, whichever comes first.
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "OpenAudioEvent" ) )
					{
						this.OpenAudioEvent = jsonReader.ReadAsString();
					}
					else if( propertyName.Equals( "CloseAudioEvent" ) )
					{
						this.CloseAudioEvent = jsonReader.ReadAsString();
					}
					else if( propertyName.Equals( "LockedAudioEvent" ) )
					{
						this.LockedAudioEvent = jsonReader.ReadAsString();
					}
					else if( propertyName.Equals( "UnlockedAudioEvent" ) )
					{
						this.UnlockedAudioEvent = jsonReader.ReadAsString();
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					// Every branch reads a single value token with ReadAsString, so none of them
					// steps into a nested object before this check.
					return; //We're good
				}
			}
		}

		static OCLAudioEventListComponent s_empty;
	}
}
