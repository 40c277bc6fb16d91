/*
 * Describes one personality option with a numeric Value, a flag for character creation and a
 * localized name. Parse fills all three from JSON. The name lookups always use the Gui string
 * table.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PersonalityComponent : GameDataComponent
	{
		private static PersonalityComponent s_empty;

		public PersonalityComponent( )
		{
		}

		public static PersonalityComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PersonalityComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}


		public int Value { get; private set; }
		public bool AvailableInCharacterCreation { get; private set; }
		public int LocalizedName { get; private set; }
		public StringTableType LocalizedNameStringTable
		{
			get
			{
				return StringTableType.Gui;
			}
		}
	
		public string GetLocalizedName()
		{
			return StringTableManager.GetText( StringTableType.Gui, LocalizedName );
		}

		public string GetLocalizedName( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, LocalizedName, gender );
		}

		/// <summary>
		/// Only the string id is changed; Value and AvailableInCharacterCreation keep their
		/// defaults of 0 and false.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			LocalizedName = -1;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "Value" ) )
					{
						Value = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals( "AvailableInCharacterCreation" ) )
					{
						// bool.Parse accepts "true" or "false" in any letter case and throws on
						// anything else, including null.
						AvailableInCharacterCreation = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals( "LocalizedName" ) )
					{
						LocalizedName = jsonReader.ReadAsInt32().Value;
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
