/*
 * Holds a list of background-to-background mapping records read from JSON and links each one to
 * other game data after loading. Parse fills Mappings from the "Mappings" key. UpdateReferences,
 * which runs on whatever Parse left, hands the provider to each record in turn.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class OldBackgroundMappingsComponent : GameDataComponent
	{
		private static OldBackgroundMappingsComponent s_empty;

		public OldBackgroundMappingsComponent( )
		{
		}

		/// <summary>
		/// Built on first access and then reused, so every caller gets the same object with a
		/// zero-length Mappings; since Mappings has a public setter, assigning it here changes it
		/// for all callers.
		/// </summary>
		public static OldBackgroundMappingsComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new OldBackgroundMappingsComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public BackgroundToBackgroundGameData[] Mappings { get; set; }

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			if ( this.Mappings == null )
			{
				// Backwards compatibility
				this.Mappings = new BackgroundToBackgroundGameData[0];
			}

			// Each record resolves its own references, so a null element in the array would throw
			// here.
			for( int i = 0; i < this.Mappings.Length; ++i )
			{
				this.Mappings[i].UpdateReferences( gameDataManager );
			}
		}

		protected override void InitEmptyComponent()
		{
			Mappings = new BackgroundToBackgroundGameData[0];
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
						Mappings = GameDataObject.ParseArray<BackgroundToBackgroundGameData>( jsonReader );
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
