/*
 * Holds the settings that choose where and with whom a new game starts: maps and party setups for
 * a normal start and a backer beta start, a shortcut map, and a conversation reference. Parse
 * stores each map and party as a GUID. UpdateReferences must run after Parse; it resolves every
 * GUID through the provider into MapGameData or DebugPartySetupGameData, falling back to that
 * type's Empty object. InitEmptyComponent gives the shared Empty instance the same fallbacks.
 */
using Newtonsoft.Json;
using Onyx;
using System;


namespace Game.GameData
{
	public class NewGameSettingsComponent : GameDataComponent
	{
		public NewGameSettingsComponent()
		{

		}

		public static NewGameSettingsComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new NewGameSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public MapGameData NewGameStartMap
		{
			get;
			private set;
		}
		public Guid NewGameStartMapID
		{
			get;
			private set;
		}

		public DebugPartySetupGameData NewGameParty
		{
			get;
			private set;
		}
		public Guid NewGamePartyID
		{
			get;
			private set;
		}

		/// <summary>
		/// Only Parse assigns this; neither UpdateReferences nor InitEmptyComponent sets it.
		/// </summary>
		public ConversationReference LegacyHistoryScriptedInteraction
		{
			get;
			private set;
		}

		public MapGameData BackerBetaStartingMap
		{
			get;
			private set;
		}
		public Guid BackerBetaStartingMapID
		{
			get;
			private set;
		}

		public DebugPartySetupGameData BackerBetaParty
		{
			get;
			private set;
		}
		public Guid BackerBetaPartyID
		{
			get;
			private set;
		}



		public MapGameData NewGameShortcutMap
		{
			get;
			private set;
		}
		public Guid NewGameShortcutMapID
		{
			get;
			private set;
		}


		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// Each ID is resolved on its own. An ID that never appeared in the JSON is still
			// Guid.Empty and is looked up like any other, and a null or wrongly typed result
			// becomes MapGameData.Empty.
			NewGameStartMap = gameDataManager.GetGameDataObject( NewGameStartMapID ) as MapGameData;
			if( NewGameStartMap == null )
			{
				NewGameStartMap = MapGameData.Empty;
			}

			// Party IDs fall back the same way, to DebugPartySetupGameData.Empty when the result
			// is null or of another type.
			NewGameParty = gameDataManager.GetGameDataObject( NewGamePartyID ) as DebugPartySetupGameData;
			if( NewGameParty == null )
			{
				NewGameParty = DebugPartySetupGameData.Empty;
			}

			BackerBetaStartingMap = gameDataManager.GetGameDataObject( BackerBetaStartingMapID ) as MapGameData;
			if( BackerBetaStartingMap == null )
			{
				BackerBetaStartingMap = MapGameData.Empty;
			}

			BackerBetaParty = gameDataManager.GetGameDataObject( BackerBetaPartyID ) as DebugPartySetupGameData;
			if( BackerBetaParty == null )
			{
				BackerBetaParty = DebugPartySetupGameData.Empty;
			}

			NewGameShortcutMap = gameDataManager.GetGameDataObject( NewGameShortcutMapID ) as MapGameData;
			if( NewGameShortcutMap == null )
			{
				NewGameShortcutMap = MapGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			NewGameStartMap = MapGameData.Empty;
			NewGameParty = DebugPartySetupGameData.Empty;
			BackerBetaStartingMap = MapGameData.Empty;
			BackerBetaParty = DebugPartySetupGameData.Empty;
			NewGameShortcutMap = MapGameData.Empty;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "NewGameStartMapID" ) )
					{
						// new Guid(string) throws ArgumentNullException for a JSON null and
						// FormatException for text that is not a GUID, so one bad ID stops the
						// whole Parse.
						this.NewGameStartMapID = new Guid( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "NewGamePartyID" ) )
					{
						this.NewGamePartyID = new Guid( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "LegacyHistoryScriptedInteraction" ) )
					{
						// A new ConversationReference is built each time the key appears and is
						// filled from whatever ParseReference returns.
						this.LegacyHistoryScriptedInteraction = new ConversationReference();
						this.LegacyHistoryScriptedInteraction.Assign( GameDataObject.ParseReference( jsonReader ) );
					}
					else if( propertyName.Equals( "BackerBetaStartingMapID" ) )
					{
						this.BackerBetaStartingMapID = new Guid( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "BackerBetaPartyID" ) )
					{
						this.BackerBetaPartyID = new Guid( jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "NewGameShortcutMapID" ) )
					{
						this.NewGameShortcutMapID = new Guid( jsonReader.ReadAsString() );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static NewGameSettingsComponent s_empty;
	}

}
