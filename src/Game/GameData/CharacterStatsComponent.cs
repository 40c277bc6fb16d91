using System.Collections.Generic;

namespace Game.GameData
{
    /// <summary>
    /// Character stats to be used to create a new character instance.
    /// </summary>
    public class CharacterStatsComponent : Onyx.GameDataComponent
    {
        private static CharacterStatsComponent s_empty = null;
        public static CharacterStatsComponent Empty
        {
            get
            {
                if(s_empty == null)
                {
                    s_empty = new CharacterStatsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// The name to be displayed for the game object.
        /// </summary>
        public int DisplayName { get; private set; }
        public StringTableType DisplayNameStringTable { get { return StringTableType.Characters; } }
        public string  GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Characters, DisplayName);
        }
        public string  GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Characters, DisplayName, gender);
        }
        /// <summary>
        /// The gender of this character.
        /// </summary>
        public Gender Gender { get; private set; }
        /// <summary>
        /// The race of this character.
        /// </summary>
        public RaceGameData Race { get; private set; }
        /// <summary>
        /// Unique identifier to a race.
        /// </summary>
        public System.Guid RaceID { get; private set; }
        /// <summary>
        /// The subrace of this character.
        /// </summary>
        public SubraceGameData Subrace { get; private set; }
        /// <summary>
        /// Unique identifier to a subrace.
        /// </summary>
        public System.Guid SubraceID { get; private set; }
        /// <summary>
        /// The culture of this character.
        /// </summary>
        public CultureGameData Culture { get; private set; }
        /// <summary>
        /// Unique identifier to a culture.
        /// </summary>
        public System.Guid CultureID { get; private set; }
        /// <summary>
        /// The character progression table.
        /// </summary>
        public CharacterProgressionTableGameData CharacterProgressionTable { get; private set; }
        /// <summary>
        /// Unique identifier to a character progression table.
        /// </summary>
        public System.Guid CharacterProgressionTableID { get; private set; }
        /// <summary>
        /// The initial level of the first class.
        /// </summary>
        public int BaseClassLevel { get; private set; }
        /// <summary>
        /// The speaker of this character.
        /// </summary>
        public SpeakerGameData Speaker { get; private set; }
        /// <summary>
        /// Unique identifier to a speaker.
        /// </summary>
        public System.Guid SpeakerID { get; private set; }
        /// <summary>
        /// The armor material that is displayed when the character is not wearing armor.
        /// </summary>
        public ArmorMaterial NakedArmorMaterial { get; private set; }
        /// <summary>
        /// Creature category (i.e. Beast, Humanoid).
        /// </summary>
        public CreatureTypeGameData CreatureTypeGD { get; private set; }
        /// <summary>
        /// Unique identifier to a creature type.
        /// </summary>
        public System.Guid CreatureTypeGDID { get; private set; }
        /// <summary>
        /// Bestiary Entry (ie. Chimaera)
        /// </summary>
        public BestiaryEntryGameData BestiaryEntry { get; private set; }
        /// <summary>
        /// Unique identifier to a bestiary entry.
        /// </summary>
        public System.Guid BestiaryEntryID { get; private set; }
        /// <summary>
        /// The background for this character.
        /// </summary>
        public BackgroundGameData Background { get; private set; }
        /// <summary>
        /// Unique identifier to a character background.
        /// </summary>
        public System.Guid BackgroundID { get; private set; }
        /// <summary>
        /// List of keywords to help with targeting and ai.
        /// </summary>
        public List<KeywordGameData> Keywords { get; private set; }
        /// <summary>
        /// The unique identifiers for the list of keywords.
        /// </summary>
        public List<System.Guid> KeywordsIDs { get; private set; }
        /// <summary>
        /// might at the starting level
        /// </summary>
        public int BaseMight { get; private set; }
        /// <summary>
        /// constitution at the starting level
        /// </summary>
        public int BaseConstitution { get; private set; }
        /// <summary>
        /// dexterity at the starting level
        /// </summary>
        public int BaseDexterity { get; private set; }
        /// <summary>
        /// perception at the starting level
        /// </summary>
        public int BasePerception { get; private set; }
        /// <summary>
        /// intellect at the starting level
        /// </summary>
        public int BaseIntellect { get; private set; }
        /// <summary>
        /// resolve at the starting level
        /// </summary>
        public int BaseResolve { get; private set; }
        /// <summary>
        /// List of skills and their values.
        /// </summary>
        public SkillValue[] SkillsList { get; set; }
        /// <summary>
        /// If true, the character cannot engage any enemy units.
        /// </summary>
        public bool ImmuneToEngagement { get; private set; }
        /// <summary>
        /// If true, the character cannot be attacked.
        /// </summary>
        public bool ImmuneToAttacks { get; private set; }
        /// <summary>
        /// The perception adjustment for this character.
        /// </summary>
        public PerceptionAdjustment PerceptionType { get; private set; }
        /// <summary>
        /// The stealth detection settings for this character.
        /// </summary>
        public StealthDetectionGameData StealthDetection { get; private set; }
        /// <summary>
        /// Unique identifier to STEALTH_DETECTION.
        /// </summary>
        public System.Guid StealthDetectionID { get; private set; }
        /// <summary>
        /// The stealing check adjustment.
        /// </summary>
        public ChangeStrengthGameData StealingAdjustment { get; private set; }
        /// <summary>
        /// Unique identifier to CHANGE_STRENGTH for the stealing check adjustment.
        /// </summary>
        public System.Guid StealingAdjustmentID { get; private set; }
        /// <summary>
        /// maximum number of enemies that this unit can be engaged with.
        /// </summary>
        public int StartingMaxEngageableEnemyCount { get; private set; }
        /// <summary>
        /// The beginning Attack Speed Multiplier.
        /// </summary>
        public float StartingAttackSpeedMultiplier { get; private set; }
        /// <summary>
        /// The beginning Rate Of Fire Multiplier.
        /// </summary>
        public float StartingRateOfFireMultiplier { get; private set; }
        /// <summary>
        /// The beginning Reload Time Multiplier.
        /// </summary>
        public float StartingReloadTimeMultiplier { get; private set; }
        /// <summary>
        /// The personality configuration.
        /// </summary>
        public PersonalityGameData Personality { get; private set; }
        /// <summary>
        /// Unique identifier to a personality.
        /// </summary>
        public System.Guid PersonalityID { get; private set; }
        /// <summary>
        /// The list of animation audio events.
        /// </summary>
        public AnimationAudioEventListGameData AnimationAudioEventList { get; private set; }
        /// <summary>
        /// Unique identifier to AnimationAudioEventList.
        /// </summary>
        public System.Guid AnimationAudioEventListID { get; private set; }
        /// <summary>
        /// The minimum level adjustment for this character.
        /// </summary>
        public int MinLevelAdjustment { get; private set; }
        /// <summary>
        /// The maximum level adjustment for this character.
        /// </summary>
        public int MaxLevelAdjustment { get; private set; }
        /// <summary>
        /// If true, this is a named character.
        /// </summary>
        public bool IsNamedCharacter { get; private set; }

        /// <summary>
        /// This function searches all of the Guids for the GameData that it references.
        /// This implementation sets Race, Subrace, Culture, CharacterProgressionTable, Speaker, Background, StealthDetection, StealingAdjustment, Personality,
        ///      AnimationAudioEventList, CreatureTypeGD, BestiaryEntry, SkillsList and Keywords.
        /// If it cannot find the GameData that is references it will set it to Empty.
        /// </summary>
        /// <param name="gameDataManager">Any object that can return a DataObject when GetGameDataObject(Guid) is called.</param>
        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            this.Race = gameDataManager.GetGameDataObject(RaceID) as RaceGameData;
            if(Race == null)
            {
                Race = RaceGameData.Empty;
            }
            this.Subrace = gameDataManager.GetGameDataObject(SubraceID) as SubraceGameData;
            if(Subrace == null)
            {
                Subrace = SubraceGameData.Empty;
            }
            Culture = gameDataManager.GetGameDataObject(CultureID) as CultureGameData;
            if(Culture == null)
            {
                Culture = CultureGameData.Empty;
            }
            CharacterProgressionTable = gameDataManager.GetGameDataObject(CharacterProgressionTableID) as CharacterProgressionTableGameData;
            if(CharacterProgressionTable == null)
            {
                CharacterProgressionTable = CharacterProgressionTableGameData.Empty;
            }
            Speaker = gameDataManager.GetGameDataObject(SpeakerID) as SpeakerGameData;
            if(Speaker == null)
            {
                Speaker = SpeakerGameData.Empty;
            }
            CreatureTypeGD = gameDataManager.GetGameDataObject(CreatureTypeGDID) as CreatureTypeGameData;
            if(CreatureTypeGD == null)
            {
                CreatureTypeGD = CreatureTypeGameData.Empty;
            }
            BestiaryEntry = gameDataManager.GetGameDataObject(BestiaryEntryID) as BestiaryEntryGameData;
            if(BestiaryEntry == null)
            {
                BestiaryEntry = BestiaryEntryGameData.Empty;
            }
            this.Background = gameDataManager.GetGameDataObject(BackgroundID) as BackgroundGameData;
            if(Background == null)
            {
                Background = BackgroundGameData.Empty;
            }
            StealthDetection = gameDataManager.GetGameDataObject(StealthDetectionID) as StealthDetectionGameData;
            if(StealthDetection == null)
            {
                StealthDetection = StealthDetectionGameData.Empty;
            }
            StealingAdjustment = gameDataManager.GetGameDataObject(StealingAdjustmentID) as ChangeStrengthGameData;
            if(StealingAdjustment == null)
            {
                StealingAdjustment = ChangeStrengthGameData.Empty;
            }
            Personality = gameDataManager.GetGameDataObject(PersonalityID) as PersonalityGameData;
            if(Personality == null)
            {
                Personality = PersonalityGameData.Empty;
            }
            AnimationAudioEventList = gameDataManager.GetGameDataObject(AnimationAudioEventListID) as AnimationAudioEventListGameData;
            if(AnimationAudioEventList == null)
            {
                AnimationAudioEventList = AnimationAudioEventListGameData.Empty;
            }

            if(SkillsList == null)
            {
                SkillsList = new SkillValue[0];
            }
            for(int skillInd = 0; skillInd < SkillsList.Length; ++skillInd)
            {
                SkillsList[skillInd].UpdateReferences(gameDataManager);
            }

            Keywords = new List<KeywordGameData>();
            if(KeywordsIDs != null)
            {
                for(int i = 0; i < KeywordsIDs.Count; ++i)
                {
                    if(KeywordsIDs[i] != System.Guid.Empty)
                    {
                        KeywordGameData gameData = gameDataManager.GetGameDataObject(KeywordsIDs[i]) as KeywordGameData;
                        if(gameData != null)
                        {
                            Keywords.Add(gameData);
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
        }

        protected override void InitEmptyComponent()
        {
            Race = RaceGameData.Empty;
            Subrace = SubraceGameData.Empty;
            Culture = CultureGameData.Empty;
            CharacterProgressionTable = CharacterProgressionTableGameData.Empty;
            Speaker = SpeakerGameData.Empty;
            CreatureTypeGD = CreatureTypeGameData.Empty;
            BestiaryEntry = BestiaryEntryGameData.Empty;
            Background = BackgroundGameData.Empty;
            StealthDetection = StealthDetectionGameData.Empty;
            StealingAdjustment = ChangeStrengthGameData.Empty;
            Personality = PersonalityGameData.Empty;
            AnimationAudioEventList = AnimationAudioEventListGameData.Empty;
            SkillsList = new SkillValue[0];
            Keywords = new List<KeywordGameData>();
            DisplayName = -1;
        }

        /// <summary>
        /// Loop through all json nodes and store off a value for matching keys.
        /// </summary>
        /// <param name="jsonReader">The next Json object.</param>
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if (Newtonsoft.Json.JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string propName = jsonReader.Value as string;
                    if ("DisplayName".Equals(propName))
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("Gender".Equals(propName))
                    {
                        Gender = (Gender)System.Enum.Parse(typeof(Gender), jsonReader.ReadAsString());
                    }
                    else if ("RaceID".Equals(propName))
                    {
                        RaceID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if("SubraceID".Equals(propName))
                    {
                        SubraceID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("CultureID".Equals(propName))
                    {
                        CultureID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("CharacterProgressionTableID".Equals(propName))
                    {
                        CharacterProgressionTableID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("BaseClassLevel".Equals(propName))
                    {
                        BaseClassLevel = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("SpeakerID".Equals(propName))
                    {
                        SpeakerID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("NakedArmorMaterial".Equals(propName))
                    {
                        NakedArmorMaterial = (ArmorMaterial)System.Enum.Parse(typeof(ArmorMaterial), jsonReader.ReadAsString());
                    }
                    else if ("CreatureTypeGDID".Equals(propName))
                    {
                        CreatureTypeGDID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("BestiaryEntryID".Equals(propName))
                    {
                        BestiaryEntryID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("BackgroundID".Equals(propName))
                    {
                        BackgroundID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("KeywordsIDs".Equals(propName))
                    {
                        KeywordsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if ("BaseMight".Equals(propName))
                    {
                        BaseMight = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("BaseConstitution".Equals(propName))
                    {
                        BaseConstitution = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("BaseDexterity".Equals(propName))
                    {
                        BaseDexterity = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("BasePerception".Equals(propName))
                    {
                        BasePerception = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("BaseIntellect".Equals(propName))
                    {
                        BaseIntellect = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("BaseResolve".Equals(propName))
                    {
                        BaseResolve = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("SkillsList".Equals(propName))
                    {
                        SkillsList = Onyx.GameDataObject.ParseArray<SkillValue>(jsonReader);
                    }
                    else if ("ImmuneToEngagement".Equals(propName))
                    {
                        ImmuneToEngagement = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if ("ImmuneToAttacks".Equals(propName))
                    {
                        ImmuneToAttacks = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if ("PerceptionType".Equals(propName))
                    {
                        PerceptionType = (PerceptionAdjustment)System.Enum.Parse(typeof(PerceptionAdjustment), jsonReader.ReadAsString());
                    }
                    else if ("StealthDetectionID".Equals(propName))
                    {
                        StealthDetectionID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("StealingAdjustmentID".Equals(propName))
                    {
                        StealingAdjustmentID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("StartingMaxEngageableEnemyCount".Equals(propName))
                    {
                        StartingMaxEngageableEnemyCount = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("StartingAttackSpeedMultiplier".Equals(propName))
                    {
                        StartingAttackSpeedMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if ("StartingRateOfFireMultiplier".Equals(propName))
                    {
                        StartingRateOfFireMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if ("StartingReloadTimeMultiplier".Equals(propName))
                    {
                        StartingReloadTimeMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if ("PersonalityID".Equals(propName))
                    {
                        PersonalityID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("AnimationAudioEventListID".Equals(propName))
                    {
                        AnimationAudioEventListID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("MinLevelAdjustment".Equals(propName))
                    {
                        MinLevelAdjustment = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("MaxLevelAdjustment".Equals(propName))
                    {
                        MaxLevelAdjustment = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("IsNamedCharacter".Equals(propName))
                    {
                        IsNamedCharacter = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (Newtonsoft.Json.JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
    }
}
