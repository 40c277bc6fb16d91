/*
 * Holds a list of character-class-to-character-class mapping records read from JSON and links each
 * one to other game data after loading. Parse fills Mappings from the "Mappings" key.
 * UpdateReferences then hands the provider to each record, after swapping a missing array for an
 * empty one.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class OldCharacterClassMappingsComponent : GameDataComponent
	{
		private static OldCharacterClassMappingsComponent s_empty;

		public OldCharacterClassMappingsComponent( )
		{
		}

		/// <summary>
		/// Built lazily once and shared; every caller sees the same instance, whose Mappings starts
		/// as a zero-length array.
		/// </summary>
		public static OldCharacterClassMappingsComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new OldCharacterClassMappingsComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public CharacterClassToCharacterClassGameData[] Mappings { get; set; }

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			if( this.Mappings == null )
			{
				// Backwards compatibility
				this.Mappings = new CharacterClassToCharacterClassGameData[0];
			}

			// A null element in Mappings would throw here, because each record is called directly.
			for( int i = 0; i < this.Mappings.Length; ++i )
			{
				this.Mappings[i].UpdateReferences( gameDataManager );
			}
		}

		protected override void InitEmptyComponent()
		{
			Mappings = new CharacterClassToCharacterClassGameData[0];
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "Mappings" ) )
					{
						Mappings = GameDataObject.ParseArray<CharacterClassToCharacterClassGameData>( jsonReader );
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
