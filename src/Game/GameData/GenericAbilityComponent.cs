using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	/// <summary>
	/// General purpose component containing the names and descriptions for this ability
	/// </summary>
	public class GenericAbilityComponent : GameDataComponent
	{
		////////////////////////////////////////
		// empty field and the default method //
		////////////////////////////////////////

		private static GenericAbilityComponent s_empty = null;

		/// <summary>
		/// [NOTINEDITOR][READONLY]
		/// Returns an empty version of this component. (Note that the get method creates the empty instance
		/// if it doesn't exist)
		/// </summary>
		public static GenericAbilityComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GenericAbilityComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Cosntructor that doesn't do anything.  Breaking this out allows us to make a 'default' component
		/// </summary>
		public GenericAbilityComponent()
            : base()
		{
		}

		//////////////////////////
		// Keywords Information //
		//////////////////////////

		/// <summary>
		/// The keywords of this ability, resolved from KeywordsIDs.
		/// </summary>
		public List<KeywordGameData> Keywords { get; private set; }

		/// <summary>
		/// The keyword IDs that relate to our keywords.  Keywords are what is actually used outside of our class.
		/// </summary>
		public List<Guid> KeywordsIDs { get; private set; }

		//////////////////////////////
		// Localized String Members //
		//////////////////////////////

		/// <summary>
		/// [READONLY] Reference to the base text for my name.
		/// StringTable is AbilityText
		/// </summary>
		public int DisplayName { get; private set; }

		/// <summary>
		/// [NOTINEDITOR] What are we looking this up under?
		/// </summary>
		public StringTableType DisplayNameStringTable
		{
			get
			{
				return StringTableType.Abilities;
			}
		}

		/// <summary>
		/// Get my display name String
		/// </summary>
		/// <returns></returns>
		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Abilities, DisplayName);
		}

		/// <summary>
		/// Get my display name String, with gender
		/// </summary>
		/// <param name="gender"></param>
		/// <returns></returns>
		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Abilities, DisplayName, gender);
		}

		/// <summary>
		/// [READONLY] Reference to the base text for my general description.
		/// StringTable is AbilityText
		/// </summary>
		public int Description { get; private set; }

		/// <summary>
		/// [NOTINEDITOR] What are we looking this up under?
		/// </summary>
		public StringTableType DescriptionStringTable
		{
			get
			{
				return StringTableType.Abilities;
			}
		}

		/// <summary>
		/// Get my description String
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			return StringTableManager.GetText(StringTableType.Abilities, Description);
		}

		/// <summary>
		/// Get my description String, with gender
		/// </summary>
		/// <param name="gender"></param>
		/// <returns></returns>
		public string GetDescription(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Abilities, Description, gender);
		}

		/// <summary>
		/// [READONLY] Reference to the base text for my tactical(encounter) description.
		/// StringTable is AbilityText
		/// </summary>
		public int DescriptionTactical { get; private set; }

		/// <summary>
		/// [NOTINEDITOR] What are we looking this up under?
		/// </summary>
		public StringTableType DescriptionTacticalStringTable
		{
			get
			{
				return StringTableType.Abilities;
			}
		}

		/// <summary>
		/// Get my tactical(encounter) description String
		/// </summary>
		/// <returns></returns>
		public string GetDescriptionTactical()
		{
			return StringTableManager.GetText(StringTableType.Abilities, DescriptionTactical);
		}

		/// <summary>
		/// Get my tactical(encounter) description String, with gender
		/// </summary>
		/// <param name="gender"></param>
		/// <returns></returns>
		public string GetDescriptionTactical(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Abilities, DescriptionTactical, gender);
		}

		/// <summary>
		/// Descriptions of what this ability becomes when upgraded
		/// </summary>
		public AbilityDatabaseString[] UpgradeDescriptions { get; set; }

		/// <summary>
		/// The ability that we are upgraded from.
		/// </summary>
		public GenericAbilityGameData UpgradedFrom { get; private set; }

		/// <summary>
		/// ID of my parsing upgraded from, that the engine will attempt to look up and dynamically link to me as my UpgradedFrom.
		/// </summary>
		public Guid UpgradedFromID { get; private set; }

		/// <summary>
		/// Chatter vocalization used when this ability is used.
		/// </summary>
		public ChatterAbilityVocalization Vocalization { get; private set; }

		/// <summary>
		/// My icon on the UI
		/// </summary>
		public string Icon { get; private set; }

		/// <summary>
		/// How the usage value below is counted.
		/// </summary>
		public CooldownType UsageType { get; private set; }

		/// <summary>
		/// The usage value, interpreted according to our usage type.
		/// </summary>
		public int UsageValue { get; private set; }

		/// <summary>
		/// [READONLY] The character class this ability is granted to.
		/// </summary>
		public CharacterClassGameData AbilityClass { get; private set; }

		/// <summary>
		/// ID of my parsing ability class, that the engine will attempt to look up and dynamically link to me as my AbilityClass.
		/// </summary>
		public Guid AbilityClassID { get; private set; }

		/// <summary>
		/// Specify level for my current ability
		/// </summary>
		public int AbilityLevel { get; private set; }

		/// <summary>
		/// Is this a passive ability?
		/// </summary>
		public bool IsPassive { get; private set; }

		/// <summary>
		/// Override of the stacking rules for effects, if any.
		/// </summary>
		public EffectStackingOverride StackingRuleOverride { get; private set; }

		/// <summary>
		/// Does this ability trigger off of hit rather than off of ability activation?
		/// </summary>
		public bool TriggerOnHit { get; private set; }

		/// <summary>
		/// Is this ability modal?
		/// </summary>
		public bool IsModal { get; private set; }

		/// <summary>
		/// The modal group this ability belongs to
		/// </summary>
		public ModalGroupGameData ModalGroup { get; private set; }

		/// <summary>
		/// ID of ModalGroup, for parsing, to look up my ModalGroup on start-up via GameDataManager, and redirect ModalGroup to it
		/// </summary>
		public Guid ModalGroupID { get; private set; }

		/// <summary>
		/// Can we be activated during combat only?
		/// </summary>
		public bool IsCombatOnly { get; private set; }

		/// <summary>
		/// Can we be activated during non combat only?
		/// </summary>
		public bool IsNonCombatOnly { get; private set; }

		/// <summary>
		/// Do not show this ability in the UI
		/// </summary>
		public bool HideFromUI { get; private set; }

		/// <summary>
		/// if true, the activation does not hit the combat log - useful for less interesting,
		/// low signal-to-noise ability activations.
		/// </summary>
		public bool HideFromCombatLog { get; private set; }

		/// <summary>
		/// The unique set this ability belongs to.
		/// </summary>
		public AbilityUniqueSetType UniqueSet { get; private set; }

		/// <summary>
		/// Each ability has a noise level to it.
		/// </summary>
		public NoiseLevelGameData NoiseLevel { get; private set; }

		/// <summary>
		/// This is for parsing, to look up my NoiseLevel on start-up and
		/// redirect my NoiseLevel to it
		/// </summary>
		public Guid NoiseLevelID { get; private set; }

		/// <summary>
		/// Duration override for the effects that we apply.
		/// </summary>
		public float DurationOverride { get; private set; }

		/// <summary>
		/// Empower override for this ability.
		/// </summary>
		public EmpowerOverride OverrideEmpower { get; private set;}

		/// <summary>
		/// Some abilities should clear their modal status or otherwise end when the player moves.
		/// </summary>
		public bool ClearsOnMovement { get; private set; }

		/// <summary>
		/// Some abilities shouldn't be allowed to activate while in stealth.
		/// </summary>
		public bool CannotActivateWhileInStealth { get; private set; }

		/// <summary>
		/// Some abilities shouldn't be allowed to activate while invisible.
		/// </summary>
		public bool CannotActivateWhileInvisible { get; private set; }
		
		/// <summary>
		/// Check to see if data prerequesites are met to activate this ability
		/// </summary>
		public PrerequisiteData ActivationPrerequisites { get; set; }

		/// <summary>
		/// Check to see if data prerequesites are met to apply this ability
		/// </summary>
		public PrerequisiteData ApplicationPrerequisites { get; set; }

		/// <summary>
		/// Check to see if data prerequesites are met to deactivate this ability
		/// </summary>
		public PrerequisiteData DeactivationPrerequisites { get; set; }

		/// <summary>
		/// Scales your ability based on your character level, and ability level.
		/// </summary>
		public GenericAbilityLevelScaling PowerLevelScaling { get; set; }

		////////////////////
		// StatusEffects //
		////////////////////
		/// <summary>
		/// Keywords describing StatusEffects that I grant
		/// </summary>
		public List<KeywordGameData> StatusEffectKeywords { get; private set; }

		/// <summary>
		/// The IDs of the status effect keywords, for parsing.
		/// </summary>
		public List<Guid> StatusEffectKeywordsIDs { get; private set; }

		/// <summary>
		/// The specific StausEffects that I grant.
		/// </summary>
		public List<StatusEffectGameData> StatusEffects { get; private set; }

		/// <summary>
		/// The IDs of the specific status effects that I grant, for parsing.
		/// </summary>
		public List<Guid> StatusEffectsIDs { get; private set; }

		////////////////////
		// VisualEffects //
		////////////////////
		/// <summary>
		/// Visual effects that are applied to the user
		/// </summary>
		public GenericAbilityVisualEffect[] VisualEffects { get; set; }

		////////////////////
		// SelfMaterialReplacement //
		////////////////////
		/// <summary>
		/// [READONLY] Material replacement applied to the user.
		/// </summary>
		public MaterialReplacementGameData SelfMaterialReplacement { get; private set; }

		/// <summary>
		/// ID for parsing, to link to my SelfMaterialReplacement
		/// </summary>
		public Guid SelfMaterialReplacementID { get; private set; }

		////////////////////
		// Attack //
		////////////////////
		/// <summary>
		/// [READONLY] The attack this ability performs.
		/// </summary>
		public AttackBaseGameData Attack { get; private set; }

		/// <summary>
		/// ID for parsing, to link to attack
		/// </summary>
		public Guid AttackID { get; private set; }

		////////////////////
		// AITargetingConditional //
		////////////////////
		/// <summary>
		/// Conditional used by the AI when targeting with this ability.
		/// </summary>
		public ConditionalScript AITargetingConditional { get; private set; }
		
		////////////////////
		// AudioEventList //
		////////////////////
		/// <summary>
		/// [READONLY] Audio events for this ability (activation start, activation hit, activation end)
		/// </summary>
		public AbilityAudioEventListGameData AudioEventList { get; private set; }

		/// <summary>
		/// ID for parsing, to link to my AudioEventList
		/// </summary>
		public Guid AudioEventListID { get; private set; }

		////////////////////
		// Materialized Abilities //
		////////////////////
		/// <summary>
		/// Is this ability granted by a script?
		/// </summary>
		public bool GrantedViaScript { get; private set; }

		/// <summary>
		/// Once all my data is parsed, call this component's update references method
		/// </summary>
		/// <param name="gameDataManager">the provider to look up what I need</param>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			UpgradedFrom = gameDataManager.GetGameDataObject(UpgradedFromID) as GenericAbilityGameData;
			if(UpgradedFrom == null)
			{
				UpgradedFrom = GenericAbilityGameData.Empty;
			}
			AbilityClass = gameDataManager.GetGameDataObject(AbilityClassID) as CharacterClassGameData;
			if(AbilityClass == null)
			{
				AbilityClass = CharacterClassGameData.Empty;
			}
			ModalGroup = gameDataManager.GetGameDataObject(ModalGroupID) as ModalGroupGameData;
			if(ModalGroup == null)
			{
				ModalGroup = ModalGroupGameData.Empty;
			}
			NoiseLevel = gameDataManager.GetGameDataObject(NoiseLevelID) as NoiseLevelGameData;
			if (NoiseLevel == null)
			{
				NoiseLevel = NoiseLevelGameData.Empty;
			}
			SelfMaterialReplacement = gameDataManager.GetGameDataObject(SelfMaterialReplacementID) as MaterialReplacementGameData;
			if (SelfMaterialReplacement == null)
			{
				SelfMaterialReplacement = MaterialReplacementGameData.Empty;
			}
			Attack = gameDataManager.GetGameDataObject(AttackID) as AttackBaseGameData;
			if (Attack == null)
			{
				Attack = AttackBaseGameData.Empty;
			}
			AudioEventList = gameDataManager.GetGameDataObject(AudioEventListID) as AbilityAudioEventListGameData;
			if (AudioEventList == null)
			{
				AudioEventList = AbilityAudioEventListGameData.Empty;
			}

			// Keywords
			Keywords = new List<KeywordGameData>();
			if (KeywordsIDs != null)
			{
				for (int i = 0; i < KeywordsIDs.Count; i++)
				{
					if (KeywordsIDs[i] != Guid.Empty)
					{
						KeywordGameData keyword = gameDataManager.GetGameDataObject(KeywordsIDs[i]) as KeywordGameData;
						if (keyword != null)
						{
							Keywords.Add(keyword);
						}
						else
						{
							Keywords.Add(KeywordGameData.Empty);
						}
					}
					else
					{
						Keywords.Add(KeywordGameData.Empty);
					}
				}
			}
			// StatusEffectKeywords
			StatusEffectKeywords = new List<KeywordGameData>();
			if (StatusEffectKeywordsIDs != null)
			{
				for (int i = 0; i < StatusEffectKeywordsIDs.Count; i++)
				{
					if (StatusEffectKeywordsIDs[i] != Guid.Empty)
					{
						KeywordGameData keyword = gameDataManager.GetGameDataObject(StatusEffectKeywordsIDs[i]) as KeywordGameData;
						if (keyword != null)
						{
							StatusEffectKeywords.Add(keyword);
						}
						else
						{
							StatusEffectKeywords.Add(KeywordGameData.Empty);
						}
					}
					else
					{
						StatusEffectKeywords.Add(KeywordGameData.Empty);
					}
				}
			}
			// StatusEffects
			StatusEffects = new List<StatusEffectGameData>();
			if (StatusEffectsIDs != null)
			{
				for (int i = 0; i < StatusEffectsIDs.Count; i++)
				{
					if (StatusEffectsIDs[i] != Guid.Empty)
					{
						StatusEffectGameData statusEffect = gameDataManager.GetGameDataObject(StatusEffectsIDs[i]) as StatusEffectGameData;
						if (statusEffect != null)
						{
							StatusEffects.Add(statusEffect);
						}
						else
						{
							StatusEffects.Add(StatusEffectGameData.Empty);
						}
					}
					else
					{
						StatusEffects.Add(StatusEffectGameData.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Called from Empty method to initialize our empty instance without recursion
		/// </summary>
		protected override void InitEmptyComponent()
		{
			UpgradedFrom = GenericAbilityGameData.Empty;
			AbilityClass = CharacterClassGameData.Empty;
			ModalGroup = ModalGroupGameData.Empty;
			NoiseLevel = NoiseLevelGameData.Empty;
			SelfMaterialReplacement = MaterialReplacementGameData.Empty;
			Attack = AttackBaseGameData.Empty;
			AudioEventList = AbilityAudioEventListGameData.Empty;
			Keywords = new List<KeywordGameData>();
			StatusEffectKeywords = new List<KeywordGameData>();
			StatusEffects = new List<StatusEffectGameData>();

			DisplayName = -1;
			Description = -1;
			DescriptionTactical = -1;
		}

		/// <summary>
		/// Parse this component from the stream.
		/// </summary>
		/// <param name="jsonReader">The stream that we are constructed from.</param>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("KeywordsIDs"))
					{
						KeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("Description"))
					{
						Description = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("DescriptionTactical"))
					{
						DescriptionTactical = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("UpgradeDescriptions"))
					{
						UpgradeDescriptions = GameDataObject.ParseArray<AbilityDatabaseString>(jsonReader);
					}
					else if (propertyName.Equals("UpgradedFromID"))
					{
						UpgradedFromID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Vocalization"))
					{
						Vocalization = (ChatterAbilityVocalization)Enum.Parse(typeof(ChatterAbilityVocalization), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Icon"))
					{
						Icon = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("UsageType"))
					{
						UsageType = (CooldownType)Enum.Parse(typeof(CooldownType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("UsageValue"))
					{
						UsageValue = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("AbilityClassID"))
					{
						AbilityClassID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("AbilityLevel"))
					{
						AbilityLevel = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("IsPassive"))
					{
						IsPassive = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("StackingRuleOverride"))
					{
						StackingRuleOverride = (EffectStackingOverride)Enum.Parse(typeof(EffectStackingOverride), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("TriggerOnHit"))
					{
						TriggerOnHit = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("IsModal"))
					{
						IsModal = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ModalGroupID"))
					{
						ModalGroupID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("IsCombatOnly"))
					{
						IsCombatOnly = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("IsNonCombatOnly"))
					{
						IsNonCombatOnly = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("HideFromUI"))
					{
						HideFromUI = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("HideFromCombatLog"))
					{
						HideFromCombatLog = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("UniqueSet"))
					{
						UniqueSet = (AbilityUniqueSetType)Enum.Parse(typeof(AbilityUniqueSetType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("NoiseLevelID"))
					{
						NoiseLevelID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("DurationOverride"))
					{
						DurationOverride = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("OverrideEmpower"))
					{
						OverrideEmpower = (EmpowerOverride)Enum.Parse(typeof(EmpowerOverride), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ClearsOnMovement"))
					{
						ClearsOnMovement = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CannotActivateWhileInStealth"))
					{
						CannotActivateWhileInStealth = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CannotActivateWhileInvisible"))
					{
						CannotActivateWhileInvisible = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ActivationPrerequisites"))
					{
						ActivationPrerequisites = new PrerequisiteData();
						GameDataStructure.Parse(jsonReader, ActivationPrerequisites);
					}
					else if (propertyName.Equals("ApplicationPrerequisites"))
					{
						ApplicationPrerequisites = new PrerequisiteData();
						GameDataStructure.Parse(jsonReader, ApplicationPrerequisites);
					}
					else if (propertyName.Equals("DeactivationPrerequisites"))
					{
						DeactivationPrerequisites = new PrerequisiteData();
						GameDataStructure.Parse(jsonReader, DeactivationPrerequisites);
					}
					else if (propertyName.Equals("PowerLevelScaling"))
					{
						PowerLevelScaling = new GenericAbilityLevelScaling();
						GameDataStructure.Parse(jsonReader, PowerLevelScaling);
					}
					else if (propertyName.Equals("StatusEffectKeywordsIDs"))
					{
						StatusEffectKeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("StatusEffectsIDs"))
					{
						StatusEffectsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("VisualEffects"))
					{
						VisualEffects = GameDataObject.ParseArray<GenericAbilityVisualEffect>(jsonReader);
					}
					else if (propertyName.Equals("SelfMaterialReplacementID"))
					{
						SelfMaterialReplacementID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("AttackID"))
					{
						AttackID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("AITargetingConditional"))
					{
						AITargetingConditional = GameDataObject.ParseConditionalScript(jsonReader);
					}
					else if (propertyName.Equals("AudioEventListID"))
					{
						AudioEventListID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("GrantedViaScript"))
					{
						GrantedViaScript = bool.Parse(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
