/*
 * Describes one new-game bonus: a Gui string ID for its label, a cost, the challenges and
 * achievements it disables, script calls to run and when to run them. Parse fills the plain values
 * and the list of challenge GUIDs. UpdateReferences needs those GUIDs, so it must run after Parse;
 * it turns them into ChallengeGameData objects through the game data provider. The Empty instance
 * starts with an empty resolved list and a display string ID of -1.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;


namespace Game.GameData
{
	public class NewGameBonusComponent : GameDataComponent
	{
		public NewGameBonusComponent()
		{

		}

		public static NewGameBonusComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new NewGameBonusComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public int DisplayString
		{
			get;
			private set;
		}

		/// <summary>
		/// Reports the Gui table, which both GetDisplayString overloads also hard-code when they
		/// look up DisplayString.
		/// </summary>
		public StringTableType DisplayStringStringTable
		{
			get { return StringTableType.Gui; }
		}
		public String GetDisplayString()
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayString );
		}
		public String GetDisplayString( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayString, gender );
		}

		public int Cost
		{
			get;
			private set;
		}

		public List<ChallengeGameData> DisabledChallengesAndAchievements
		{
			get;
			private set;
		}
		public List<Guid> DisabledChallengesAndAchievementsIDs
		{
			get;
			private set;
		}


		public List<ScriptCall> ScriptsToRun
		{
			get;
			private set;
		}

		public NewGameBonusActivationMethod WhenToRunScripts
		{
			get;
			private set;
		}

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// Rebuilt from scratch on each call, with one entry per ID in the same order. For
			// example, IDs [A, Guid.Empty, C], where C does not resolve to a ChallengeGameData,
			// give [dataA, Empty, Empty]. Null IDs leave the list empty.
			DisabledChallengesAndAchievements = new List<ChallengeGameData>();
			if( DisabledChallengesAndAchievementsIDs != null )
			{
				for( int i = 0; i < DisabledChallengesAndAchievementsIDs.Count; i++ )
				{
					if( DisabledChallengesAndAchievementsIDs[i] != Guid.Empty )
					{
						// The as cast gives null both when the lookup returns null and when it
						// returns another type; both cases fall back to ChallengeGameData.Empty.
						ChallengeGameData data = gameDataManager.GetGameDataObject( DisabledChallengesAndAchievementsIDs[i] ) as ChallengeGameData;
						if( data != null )
						{
							DisabledChallengesAndAchievements.Add( data );
						}
						else
						{
							DisabledChallengesAndAchievements.Add( ChallengeGameData.Empty );
						}
					}
					else
					{
						DisabledChallengesAndAchievements.Add( ChallengeGameData.Empty );
					}
				}
			}
		}

		protected override void InitEmptyComponent()
		{
			DisabledChallengesAndAchievements = new List<ChallengeGameData>();
			// Stores -1 instead of the int default of 0 as the Empty instance's string ID.
			DisplayString = -1;
		}


		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "DisplayString" ) )
					{
						// ReadAsInt32 returns int?, and .Value throws InvalidOperationException
						// when the JSON value is null.
						this.DisplayString = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals( "Cost" ) )
					{
						this.Cost = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals( "DisabledChallengesAndAchievementsIDs" ) )
					{
						this.DisabledChallengesAndAchievementsIDs = GameDataObject.ParseGuidArray( jsonReader );
					}
					else if( propertyName.Equals( "ScriptsToRun" ) )
					{
						this.ScriptsToRun = GameDataObject.ParseScript( jsonReader );
					}
					else if( propertyName.Equals( "WhenToRunScripts" ) )
					{
						// The text must name a NewGameBonusActivationMethod member, or Enum.Parse
						// throws.
						this.WhenToRunScripts = (NewGameBonusActivationMethod)Enum.Parse( typeof( NewGameBonusActivationMethod ), jsonReader.ReadAsString() );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static NewGameBonusComponent s_empty;
	}

}
