using Onyx;
using System;
using System.Linq;
using Newtonsoft.Json;



namespace Game.GameData
{
	/// <summary>
	/// God constellation challenges that can modify gameplay when activated.
	/// </summary>
	public class GodChallengeComponent : GameDataComponent
	{
		
		private static GodChallengeComponent s_empty;

		public GodChallengeComponent()
		{
		}
		
		public static GodChallengeComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new GodChallengeComponent();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

		/// <summary>
		/// Gets or sets the challenge type.
		/// </summary>
		/// <value>The type.</value>
		public GodChallengeType Type
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the name of the challenge to be used for all game user interfaces.
		/// </summary>
		/// <value>The display name.</value>
		public int DisplayName
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the string table that DisplayName can be found in.
		/// </summary>
		/// <value>The 'display name' string table.</value>
		public StringTableType DisplayNameStringTable
		{
			get
			{
				return StringTableType.Gui;
			}
		}
		
		/// <summary>
		/// Gets the localized text represented by DisplayName.
		/// </summary>
		/// <returns>The display name.</returns>
		public string GetDisplayName()
		{
			return StringTableManager.GetText( StringTableType.Gui, this.DisplayName );
		}
		
		/// <summary>
		/// Gets the localized text represented by DisplayName.
		/// </summary>
		/// <param name="gender">The specific language gender to use.</param>
		/// <returns>The display name.</returns>
		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText( StringTableType.Gui, this.DisplayName, gender );
		}

		/// <summary>
		/// Gets or sets the sprite name for this challenge's representation in the stars.
		/// </summary>
		/// <value>The stars sprite.</value>
		public string StarsSprite
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the sprite name for this challenge's filled constellation representation.
		/// </summary>
		/// <value>The filled constellation sprite.</value>
		public string FilledConstellationSprite
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the sprite name for this challenge's selected constellation representation.
		/// </summary>
		/// <value>The selected constellation sprite.</value>
		public string SelectedConstellationSprite
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets the activation prerequisites that determine whether this challenge can only be activated given certain circumstances.
		/// </summary>
		/// <value>The activation prerequisites.</value>
		public PrerequisiteData ActivationPrerequisites
		{
			get;
			set;
		}




		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge disables cheats entirely if activated.
		/// </summary>
		/// <value><c>true</c> if this challenge disables cheats; otherwise, <c>false</c>.</value>
		public bool DisableCheats
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge disables mods entirely if activated.
		/// </summary>
		/// <value><c>true</c> if this challenge disables mods; otherwise, <c>false</c>.</value>
		public bool DisableMods
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge disables the new game bonuses.
		/// </summary>
		/// <value><c>true</c> if this challenge disables the new game bonuses; otherwise, <c>false</c>.</value>
		public bool DisablesNewGameBonuses
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets the ability to add to the party.
		/// </summary>
		/// <value>The add ability to party.</value>
		public GenericAbilityGameData AddAbilityToParty
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the guid of the ability to add to the party.
		/// </summary>
		/// <value>The add ability to party.</value>
		public Guid AddAbilityToPartyID
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge disables fleeing from combat.
		/// </summary>
		/// <value><c>true</c> if fleeing from combat is disabled; otherwise, <c>false</c>.</value>
		public bool CannotFleeCombat
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge disables pausing.
		/// </summary>
		/// <value><c>true</c> if pausing the game is disabled; otherwise, <c>false</c>.</value>
		public bool CannotPause
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge disables slowing down the game.
		/// </summary>
		/// <value><c>true</c> if slowing is disabled; otherwise, <c>false</c>.</value>
		public bool CannotSlow
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets the experience received multiplier.
		/// </summary>
		/// <value>The experience multiplier.</value>
		public float ExperienceMultiplier
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the enemy level multiplier.
		/// </summary>
		/// <value>The enemy level multiplier.</value>
		public float EnemyLevelMultiplier
		{
			get;
			private set;
		}




		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge causes the game to be played as if expert mode is enabled.
		/// </summary>
		/// <value><c>true</c> if expert mode is enabled; otherwise, <c>false</c>.</value>
		public bool ExpertMode
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge causes the game to be played as if trial of iron is enabled.
		/// </summary>
		/// <value><c>true</c> if trial of iron is enabled; otherwise, <c>false</c>.</value>
		public bool TrialOfIron
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge causes the game to be played as if path of the damned is enabled.
		/// </summary>
		/// <value><c>true</c> if path of the damned is enabled; otherwise, <c>false</c>.</value>
		public bool PathOfTheDamned
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge causes enemy level scaling to only go up.
		/// </summary>
		/// <value><c>true</c> if level scaling only goes up; otherwise, <c>false</c>.</value>
		public bool LevelScalingOnlyUp
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge prevents you from taking on party members.
		/// </summary>
		/// <value><c>true</c> if party members are prohibited; otherwise, <c>false</c>.</value>
		public bool ProhibitPartyMembers
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets a value indicating whether or not this challenge enables equipment wear.
		/// </summary>
		/// <value><c>true</c> if equipment wear is enabled; otherwise, <c>false</c>.</value>
		public bool EnableEquipmentWear
		{
			get;
			private set;
		}




		/// <summary>
		/// Gets or sets a bonus to the fog reveal radius.
		/// </summary>
		/// <value>The fog reveal radius bonus.</value>
		public float FogRevealRadiusBonus
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a bonus to the fog reveal radius of well lit objects.
		/// </summary>
		/// <value>The well lit fog reveal radius bonus.</value>
		public float WellLitFogRevealRadiusBonus
		{
			get;
			private set;
		}




		/// <summary>
		/// Gets or sets an array of additional effect strings.
		/// </summary>
		/// <value>The additional effect strings.</value>
		public GuiDatabaseString[] AdditionalEffectStrings
		{
			get;
			set;
		}




		/// <summary>
		/// Gets or sets the UI order, which determines how these challenges will be rendered in the UI.
		/// </summary>
		/// <value>The user interface  order.</value>
		public int UIOrder
		{
			get;
			private set;
		}




		/// <summary>
		/// Gets or sets a value indicating if this challenges enables the end of the world countdown.
		/// </summary>
		/// <value><c>true</c> if the end of world countdown is enabled by this challenge; otherwise, <c>false</c>.</value>
		public bool EnableEndOfWorldCountdown
		{
			get;
			private set;
		}




		/// <summary>
		/// Gets or sets a value indicating whether food spoils.
		/// </summary>
		/// <value><c>true</c> if food spoils; otherwise, <c>false</c>.</value>
		public bool FoodSpoils
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets a value indicating if this challenge overrides the movers of a battle.
		/// </summary>
		/// <value><c>true</c> if movers are overriden; otherwise, <c>false</c>.</value>
		public bool OverrideMovers
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets a value that modifies the ship rank. It can be 0.
		/// </summary>
		/// <value>The ship rank modifier.</value>
		public int ShipRankModifier
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets a value indicating whether resources are handled per rest.
		/// </summary>
		/// <value><c>true</c> if resources are handled per rest; otherwise, <c>false</c>.</value>
		public bool PerRestResources
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets a value indicating whether health regeneration is restricted.
		/// </summary>
		/// <value><c>true</c> if health regeneration should be restricted; otherwise, <c>false</c>.</value>
		public bool RestrictHealthRegeneration
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether only prepared meals allow resting.
		/// </summary>
		/// <value><c>true</c> if only prepared meals allow resting; otherwise, <c>false</c>.</value>
		public bool OnlyPreparedMealsRest
		{
			get;
			private set;
		}


		/// <summary>
		/// Gets or sets a value indicating whether certain game numbers are obfuscated.
		/// </summary>
		/// <value><c>true</c> if numbers should be obfuscated; otherwise, <c>false</c>.</value>
		public bool ObfuscateNumbers
		{
			get;
			private set;
		}



		/// <summary>
		/// Gets or sets a value indicating whether this challenge activates all other challenges.
		/// </summary>
		/// <value><c>true</c> if this instance activates all challenges; otherwise, <c>false</c>.</value>
		public bool ActivatesAllChallenges
		{
			get;
			private set;
		}



		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			this.AddAbilityToParty = gameDataManager.GetGameDataObject( this.AddAbilityToPartyID ) as GenericAbilityGameData;

			if( this.AddAbilityToParty == null )
			{
				this.AddAbilityToParty = GenericAbilityGameData.Empty;
			}

		}


		protected override void InitEmptyComponent()
		{
			this.AddAbilityToParty = GenericAbilityGameData.Empty;
			this.DisplayName = -1;
		}


		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					
					if( text.Equals("Type") )
					{
						this.Type = (GodChallengeType) Enum.Parse( typeof( GodChallengeType ), jsonReader.ReadAsString() );
					}
					else if( text.Equals("DisplayName") )
					{
						this.DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("StarsSprite") )
					{
						this.StarsSprite = jsonReader.ReadAsString();
					}
					else if( text.Equals("FilledConstellationSprite") )
					{
						this.FilledConstellationSprite = jsonReader.ReadAsString();
					}
					else if( text.Equals("SelectedConstellationSprite") )
					{
						this.SelectedConstellationSprite = jsonReader.ReadAsString();
					}
					else if( text.Equals("ActivationPrerequisites") )
					{
						this.ActivationPrerequisites = new PrerequisiteData();
						GameDataStructure.Parse( jsonReader, this.ActivationPrerequisites );
					}
					else if( text.Equals("DisableCheats") )
					{
						this.DisableCheats = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("DisableMods") )
					{
						this.DisableMods = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("DisablesNewGameBonuses") )
					{
						this.DisablesNewGameBonuses = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("AddAbilityToPartyID") )
					{
						this.AddAbilityToPartyID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals("CannotFleeCombat") )
					{
						this.CannotFleeCombat = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("CannotPause") )
					{
						this.CannotPause = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("CannotSlow") )
					{
						this.CannotSlow = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("ExperienceMultiplier") )
					{
						this.ExperienceMultiplier = (float) jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals("EnemyLevelMultiplier") )
					{
						this.EnemyLevelMultiplier = (float) jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals("ExpertMode") )
					{
						this.ExpertMode = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("TrialOfIron") )
					{
						this.TrialOfIron = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("PathOfTheDamned") )
					{
						this.PathOfTheDamned = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("LevelScalingOnlyUp") )
					{
						this.LevelScalingOnlyUp = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("ProhibitPartyMembers") )
					{
						this.ProhibitPartyMembers = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("EnableEquipmentWear") )
					{
						this.EnableEquipmentWear = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("FogRevealRadiusBonus") )
					{
						this.FogRevealRadiusBonus = (float) jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals("WellLitFogRevealRadiusBonus") )
					{
						this.WellLitFogRevealRadiusBonus = (float) jsonReader.ReadAsDecimal().Value;
					}
					else if( text.Equals("AdditionalEffectStrings") )
					{
						this.AdditionalEffectStrings = GameDataObject.ParseArray<GuiDatabaseString>(jsonReader);
					}
					else if( text.Equals("UIOrder") )
					{
						this.UIOrder = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("EnableEndOfWorldCountdown") )
					{
						this.EnableEndOfWorldCountdown = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("FoodSpoils") )
					{
						this.FoodSpoils = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("OverrideMovers") )
					{
						this.OverrideMovers = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("ShipRankModifier") )
					{
						this.ShipRankModifier = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals("PerRestResources") )
					{
						this.PerRestResources = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("RestrictHealthRegeneration") )
					{
						this.RestrictHealthRegeneration = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("OnlyPreparedMealsRest") )
					{
						this.OnlyPreparedMealsRest = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("ObfuscateNumbers") )
					{
						this.ObfuscateNumbers = bool.Parse( jsonReader.ReadAsString() );
					}
					else if( text.Equals("ActivatesAllChallenges") )
					{
						this.ActivatesAllChallenges = bool.Parse( jsonReader.ReadAsString() );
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
