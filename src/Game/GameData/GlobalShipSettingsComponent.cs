using Onyx;
using System;
using System.Linq;
using Newtonsoft.Json;



namespace Game.GameData
{
	/// <summary>
	/// A component that contains the global settings for ships, such as crew survival, repairs, morale and supplies.
	/// </summary>
	public class GlobalShipSettingsComponent : GameDataComponent
	{
		
		private static GlobalShipSettingsComponent s_empty;

		public GlobalShipSettingsComponent()
		{
		}
		
		public static GlobalShipSettingsComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new GlobalShipSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

		/// <summary>
		/// Gets or sets the hunger survival table.
		/// </summary>
		/// <value>The hunger survival table.</value>
		public ShipCrewSurvivalState[] HungerSurvivalTable
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the thirst survival table.
		/// </summary>
		/// <value>The thirst survival table.</value>
		public ShipCrewSurvivalState[] ThirstSurvivalTable
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the number of health points restored by one repair unit.
		/// </summary>
		/// <value>The base repair unit heal.</value>
		public int BaseRepairUnitHeal
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the rate at which repair units are used.
		/// </summary>
		/// <value>The base repair unit use rate.</value>
		public float BaseRepairUnitUseRate
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the crew trait unlock requirements.
		/// </summary>
		/// <value>The crew trait unlock requirements.</value>
		public ShipCrewLevelUpThreshold[] CrewTraitUnlockRequirements
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the items used as placeholders for ship slots.
		/// </summary>
		/// <value>The slot placeholder items.</value>
		public ShipSlotUpgradePair[] SlotPlaceholderItems
		{
			get;
			set;
		}


		/// <summary>
		/// Gets or sets the medical supplies needed per injury day.
		/// </summary>
		/// <value>The medical supplies per injury day.</value>
		public int MedicalSuppliesPerInjuryDay
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets the cyclopedia entry that the player can see to know 
		/// how ship morale works.
		/// </summary>
		/// <value>The morale glossary entry.</value>
		public GlossaryEntryGameData MoraleGlossaryEntry
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the cyclopedia entry ID - use the actual 
		/// GlossaryEntry field to get the entry.
		/// </summary>
		/// <value>The morale glossary entry.</value>
		public System.Guid MoraleGlossaryEntryID
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the cyclopedia entry that the player can see to know 
		/// how ship food supplies work.
		/// </summary>
		/// <value>The food glossary entry.</value>
		public GlossaryEntryGameData FoodGlossaryEntry
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the cyclopedia entry ID - use the actual 
		/// GlossaryEntry field to get the entry.
		/// </summary>
		/// <value>The food glossary entry.</value>
		public System.Guid FoodGlossaryEntryID
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets the cyclopedia entry that the player can see to know 
		/// how ship drink supplies work.
		/// </summary>
		/// <value>The drink glossary entry.</value>
		public GlossaryEntryGameData DrinkGlossaryEntry
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the cyclopedia entry ID - use the actual 
		/// GlossaryEntry field to get the entry.
		/// </summary>
		/// <value>The drink glossary entry.</value>
		public System.Guid DrinkGlossaryEntryID
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets how much morale points should a ship flee from combat
		/// vs an inferior duel opponent lose.
		/// </summary>
		/// <value>The ship duel morale flee inferior.</value>
		public int ShipDuelMoraleFleeInferior
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets how much morale points should a ship flee from combat
		/// vs a superior duel opponent lose.
		/// </summary>
		/// <value>The ship duel morale flee superior.</value>
		public int ShipDuelMoraleFleeSuperior
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets how much morale points should a ship win an 
		/// inferior duel opponent gain.
		/// </summary>
		/// <value>The ship duel morale win inferior.</value>
		public int ShipDuelMoraleWinInferior
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets how much morale points should a ship win a 
		/// superior duel opponent gain.
		/// </summary>
		/// <value>The ship duel morale win superior.</value>
		public int ShipDuelMoraleWinSuperior
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets all ship morale states for this game.
		/// </summary>
		/// <value>The morale states.</value>
		public ShipMoraleState[] MoraleStates
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a modifier that determines how much morale points
		/// you should gain upon finding loot.
		/// </summary>
		/// <value>The ship loot coin to morale rate.</value>
		public int ShipLootCoinToMoraleRate
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets a traveling speed modifier if the ship doesn't have enough crew.
		/// </summary>
		/// <value>The not enough crew travel speed mult.</value>
		public float NotEnoughCrewTravelSpeedMult
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets the player ship captain.
		/// </summary>
		/// <value>The player ship captain.</value>
		public ShipCaptainGameData PlayerCaptain
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the player captain identifier.
		/// </summary>
		/// <value>The player captain identifier.</value>
		public Guid PlayerCaptainID
		{
			get;
			private set;
		}



		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			this.MoraleGlossaryEntry = gameDataManager.GetGameDataObject( this.MoraleGlossaryEntryID ) as GlossaryEntryGameData;

			if( this.MoraleGlossaryEntry == null )
			{
				this.MoraleGlossaryEntry = GlossaryEntryGameData.Empty;
			}


			this.FoodGlossaryEntry = gameDataManager.GetGameDataObject( this.FoodGlossaryEntryID ) as GlossaryEntryGameData;

			if( this.FoodGlossaryEntry == null )
			{
				this.FoodGlossaryEntry = GlossaryEntryGameData.Empty;
			}


			this.DrinkGlossaryEntry = gameDataManager.GetGameDataObject( this.DrinkGlossaryEntryID ) as GlossaryEntryGameData;

			if( this.DrinkGlossaryEntry == null )
			{
				this.DrinkGlossaryEntry = GlossaryEntryGameData.Empty;
			}


			this.PlayerCaptain = gameDataManager.GetGameDataObject( this.PlayerCaptainID ) as ShipCaptainGameData;

			if( this.PlayerCaptain == null )
			{
				this.PlayerCaptain = ShipCaptainGameData.Empty;
			}


			if( this.SlotPlaceholderItems == null )
			{
				this.SlotPlaceholderItems = new ShipSlotUpgradePair[ 0 ];
			}

			for( int i = 0; i < this.SlotPlaceholderItems.Length; i++ )
			{
				this.SlotPlaceholderItems[ i ].UpdateReferences( gameDataManager );
			}
		}


		protected override void InitEmptyComponent()
		{
			this.MoraleGlossaryEntry = GlossaryEntryGameData.Empty;
			this.FoodGlossaryEntry = GlossaryEntryGameData.Empty;
			this.DrinkGlossaryEntry = GlossaryEntryGameData.Empty;
			this.PlayerCaptain = ShipCaptainGameData.Empty;
			this.SlotPlaceholderItems = new ShipSlotUpgradePair[ 0 ];
		}


		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					
					if( text.Equals("HungerSurvivalTable") )
					{
						this.HungerSurvivalTable = GameDataObject.ParseArray<ShipCrewSurvivalState>(jsonReader);
					}
					else if( text.Equals("ThirstSurvivalTable") )
					{
						this.ThirstSurvivalTable = GameDataObject.ParseArray<ShipCrewSurvivalState>(jsonReader);
					}
					else if( text.Equals("BaseRepairUnitHeal") )
					{
						this.BaseRepairUnitHeal = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("BaseRepairUnitUseRate") )
					{
						this.BaseRepairUnitUseRate = (float) jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals("CrewTraitUnlockRequirements") )
					{
						this.CrewTraitUnlockRequirements = GameDataObject.ParseArray<ShipCrewLevelUpThreshold>(jsonReader);
					}
					else if( text.Equals("SlotPlaceholderItems") )
					{
						this.SlotPlaceholderItems = GameDataObject.ParseArray<ShipSlotUpgradePair>(jsonReader);
					}
					else if( text.Equals("MedicalSuppliesPerInjuryDay") )
					{
						this.MedicalSuppliesPerInjuryDay = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("MoraleGlossaryEntryID") )
					{
						this.MoraleGlossaryEntryID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals("FoodGlossaryEntryID") )
					{
						this.FoodGlossaryEntryID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals("DrinkGlossaryEntryID") )
					{
						this.DrinkGlossaryEntryID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals("ShipDuelMoraleFleeInferior") )
					{
						this.ShipDuelMoraleFleeInferior = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("ShipDuelMoraleFleeSuperior") )
					{
						this.ShipDuelMoraleFleeSuperior = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("ShipDuelMoraleWinInferior") )
					{
						this.ShipDuelMoraleWinInferior = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("ShipDuelMoraleWinSuperior") )
					{
						this.ShipDuelMoraleWinSuperior = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("MoraleStates") )
					{
						this.MoraleStates = GameDataObject.ParseArray<ShipMoraleState>(jsonReader);
					}
					else if( text.Equals("ShipLootCoinToMoraleRate") )
					{
						this.ShipLootCoinToMoraleRate = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("NotEnoughCrewTravelSpeedMult") )
					{
						this.NotEnoughCrewTravelSpeedMult = (float) jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals("PlayerCaptainID") )
					{
						this.PlayerCaptainID = new System.Guid( jsonReader.ReadAsString() );
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return;
				}
			}
		}
	}
}
