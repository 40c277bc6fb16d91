/*
 * Describes a selectable player voice, with a localized Gui name, a speaker reference and a
 * conditional expression. Parse stores the speaker GUID, and UpdateReferences resolves it
 * afterwards, falling back to SpeakerGameData.Empty.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PlayerVoiceComponent : GameDataComponent
	{
		private static PlayerVoiceComponent s_empty;

		public PlayerVoiceComponent( )
		{
		}

		public static PlayerVoiceComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PlayerVoiceComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public int DisplayName { get; private set; }
		public StringTableType DisplayNameStringTable
		{
			get
			{
				return StringTableType.Gui;
			}
		}
	
		public string GetDisplayName()
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayName );
		}

		public string GetDisplayName( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayName, gender );
		}
		public SpeakerGameData SpeakerReference { get; private set; }
		public System.Guid SpeakerReferenceID { get; private set; }
		/// <summary>
		/// Filled only by Parse; neither InitEmptyComponent nor UpdateReferences sets it, so it is
		/// null when the key is absent.
		/// </summary>
		public ConditionalExpression Conditionals { get; private set; }

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// An ID that is unresolved or points at a non-speaker object leaves null after the as
			// cast, which the next check replaces with Empty.
			SpeakerReference = gameDataManager.GetGameDataObject( this.SpeakerReferenceID ) as SpeakerGameData;
			if( SpeakerReference == null )
			{
				SpeakerReference = SpeakerGameData.Empty;
			}
		}

		/// <summary>
		/// Conditionals is not set here, so the shared Empty instance carries a null expression.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			SpeakerReference = SpeakerGameData.Empty;
			DisplayName = -1;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "DisplayName" ) )
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals( "SpeakerReferenceID" ) )
					{
						SpeakerReferenceID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals( "Conditionals" ) )
					{
						// The whole conditional subtree is read by ParseConditional, and this loop
						// continues from wherever that call leaves the reader.
						Conditionals = GameDataObject.ParseConditional( jsonReader );
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
