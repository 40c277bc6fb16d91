/*
 * Describes a group of new-game bonuses: display and description string IDs in the NewGameBonuses
 * table, disabled challenges and achievements, when scripts run, the bonus entries and a challenge
 * flag. Parse reads these from one JSON object and stores the disabled entries as GUIDs.
 * UpdateReferences resolves those GUIDs into ChallengeGameData through the provider, so it has to
 * follow Parse. Empty is a shared, lazily built instance with both string IDs at -1 and an empty
 * resolved list.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;


namespace Game.GameData
{
	public class NewGameBonusGroupComponent : GameDataComponent
	{
		public NewGameBonusGroupComponent()
		{

		}

		public static NewGameBonusGroupComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new NewGameBonusGroupComponent();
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

		public StringTableType DisplayStringStringTable
		{
			get { return StringTableType.NewGameBonuses; }
		}

		/// <summary>
		/// Looks up DisplayString in the NewGameBonuses table, the same table
		/// DisplayStringStringTable reports. The overload below also passes a Gender.
		/// </summary>
		public String GetDisplayString()
		{
			return StringTableManager.GetText( StringTableType.NewGameBonuses, DisplayString );
		}
		public String GetDisplayString( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.NewGameBonuses, DisplayString, gender );
		}

		public int DescriptionString
		{
			get;
			private set;
		}

		public StringTableType DescriptionStringStringTable
		{
			get { return StringTableType.NewGameBonuses; }
		}

		/// <summary>
		/// Same lookup as GetDisplayString, but for DescriptionString; both use the NewGameBonuses
		/// table.
		/// </summary>
		public String GetDescriptionString()
		{
			return StringTableManager.GetText( StringTableType.NewGameBonuses, DescriptionString );
		}
		public String GetDescriptionString( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.NewGameBonuses, DescriptionString, gender );
		}

		public List<ChallengeGameData> DisabledAchievementsAndChallenges
		{
			get;
			private set;
		}
		public List<Guid> DisabledAchievementsAndChallengesIDs
		{
			get;
			private set;
		}


		public NewGameBonusActivationMethod WhenToRunScripts
		{
			get;
			private set;
		}

		/// <summary>
		/// Unlike most properties here, it has a public setter. Parse fills it through ParseArray;
		/// UpdateReferences and InitEmptyComponent in this class never assign it.
		/// </summary>
		public NewGameBonus[] Bonuses
		{
			get;
			set;
		}

		public bool IsChallenge
		{
			get;
			private set;
		}

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// Rebuilt on every call with one entry per ID, in order. An empty GUID, or one that
			// does not resolve to a ChallengeGameData, adds ChallengeGameData.Empty, so 4 IDs
			// always give 4 entries.
			DisabledAchievementsAndChallenges = new List<ChallengeGameData>();
			if( DisabledAchievementsAndChallengesIDs != null )
			{
				for( int i = 0; i < DisabledAchievementsAndChallengesIDs.Count; i++ )
				{
					if( DisabledAchievementsAndChallengesIDs[i] != Guid.Empty )
					{
						ChallengeGameData data = gameDataManager.GetGameDataObject( DisabledAchievementsAndChallengesIDs[i] ) as ChallengeGameData;
						if( data != null )
						{
							DisabledAchievementsAndChallenges.Add( data );
						}
						else
						{
							DisabledAchievementsAndChallenges.Add( ChallengeGameData.Empty );
						}
					}
					else
					{
						DisabledAchievementsAndChallenges.Add( ChallengeGameData.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Overrides the base initializer without calling it, so only these three values are set on
		/// the Empty instance. Both string IDs get -1 instead of the default 0.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			DisabledAchievementsAndChallenges = new List<ChallengeGameData>();
			DisplayString = -1;
			DescriptionString = -1;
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
						this.DisplayString = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals( "DescriptionString" ) )
					{
						this.DescriptionString = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals( "DisabledAchievementsAndChallengesIDs" ) )
					{
						this.DisabledAchievementsAndChallengesIDs = GameDataObject.ParseGuidArray( jsonReader );
					}
					else if( propertyName.Equals( "WhenToRunScripts" ) )
					{
						this.WhenToRunScripts = (NewGameBonusActivationMethod)Enum.Parse( typeof( NewGameBonusActivationMethod ), jsonReader.ReadAsString() );
					}
					else if( propertyName.Equals( "Bonuses" ) )
					{
						this.Bonuses = GameDataObject.ParseArray<NewGameBonus>( jsonReader );
					}
					else if( propertyName.Equals( "IsChallenge" ) )
					{
						// bool.Parse accepts true or false in any letter case and throws
						// FormatException for other text.
						this.IsChallenge = bool.Parse( jsonReader.ReadAsString() );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static NewGameBonusGroupComponent s_empty;
	}

}
