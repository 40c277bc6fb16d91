/*
 * Holds the definition of one status effect read from game data JSON. Parse fills its scalar
 * settings, enum values, nested structures and Guid references, and UpdateReferences must run
 * after it to turn those Guids into game data objects through an IGameDataProvider. When a single
 * reference cannot be resolved, it falls back to its type's Empty object. The two lists are
 * rebuilt with one entry per ID, kept in the same order. Empty is a shared default instance whose
 * references, lists, nested filters and description IDs are preset by InitEmptyComponent, and
 * description text is looked up from the status effects string table only when asked for.
 */
namespace Game.GameData
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using OEIFormats.FlowCharts;
    using Onyx;

    public class StatusEffectComponent : GameDataComponent
    {
        /// <summary>
        /// Backing field for Empty; it stays null until Empty is first read.
        /// </summary>
        static StatusEffectComponent s_empty;

        /// <summary>
        /// The first access constructs the instance and runs InitEmptyComponent, and every later
        /// access returns that same object. Because DynamicValue, AttackFilter and similar
        /// properties have public setters, a caller that assigns them on Empty changes them for
        /// every user of Empty.
        /// </summary>
        public static StatusEffectComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StatusEffectComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Leaves every property at its default: numbers and enums at 0, references, lists and IDs
        /// null or Guid.Empty. An instance therefore needs Parse and then UpdateReferences before
        /// its resolved properties are usable.
        /// </summary>
        public StatusEffectComponent()
        {
        }

        public StatusEffectType StatusEffectType { get; private set; }
        /// <summary>
        /// String table ID for the description. GetOverrideDescriptionString resolves it in
        /// StringTableType.StatusEffects, and the Empty instance sets it to -1 instead of the
        /// constructor's 0.
        /// </summary>
        public int OverrideDescriptionString { get; private set; }
        /// <summary>
        /// Always reports StatusEffects, which is the same table the getters below query.
        /// </summary>
        public StringTableType OverrideDescriptionStringStringTable
        {
            get { return StringTableType.StatusEffects; }
        }
        /// <summary>
        /// The lookup happens at call time, so the text reflects whatever StringTableManager holds
        /// when called. The overload below passes the given gender on to GetText as well.
        /// </summary>
        public string GetOverrideDescriptionString()
        {
            return StringTableManager.GetText(StringTableType.StatusEffects, this.OverrideDescriptionString);
        }
        public string GetOverrideDescriptionString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.StatusEffects, this.OverrideDescriptionString, gender);
        }
        /// <summary>
        /// A second description ID, resolved the same way from the same table; the Empty instance
        /// also sets it to -1.
        /// </summary>
        public int OverrideDescriptionStringTactical { get; private set; }
        public StringTableType OverrideDescriptionStringTacticalStringTable
        {
            get { return StringTableType.StatusEffects; }
        }
        public string GetOverrideDescriptionStringTactical()
        {
            return StringTableManager.GetText(StringTableType.StatusEffects, this.OverrideDescriptionStringTactical);
        }
        public string GetOverrideDescriptionStringTactical(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.StatusEffects, this.OverrideDescriptionStringTactical, gender);
        }
        public StatusEffectChildUsageType UseStatusEffectValueAs { get; private set; }
        public float BaseValue { get; private set; }
        /// <summary>
        /// Parse replaces this with a fresh object whenever it meets DynamicValue. UpdateReferences
        /// calls into it without a null check, so it must be set before that call.
        /// </summary>
        public StatusEffectDynamicValueAdjustment DynamicValue { get; set; }
        /// <summary>
        /// Resolved form of KeywordsIDs, rebuilt by UpdateReferences; on a parsed instance it stays
        /// null until that call.
        /// </summary>
        public List<KeywordGameData> Keywords { get; private set; }
        public List<Guid> KeywordsIDs { get; private set; }
        /// <summary>
        /// Duration, its type and MaxStackQuantity are stored as read, with no check that ties them
        /// together or bounds them.
        /// </summary>
        public StatusEffectDurationType DurationType { get; private set; }
        public float Duration { get; private set; }
        public int MaxStackQuantity { get; private set; }
        public StatusEffectApplyBehavior ApplicationBehavior { get; private set; }
        public StatusEffectApplyType ApplicationType { get; private set; }
        /// <summary>
        /// Resolved from IntervalRateID by UpdateReferences; an ID the provider does not resolve to
        /// this type yields IntervalRateGameData.Empty. The same ID-to-object pairing holds for
        /// MaterialReplacement, KeywordValue, ItemValue, AfflictionTypeValue, AttackValue,
        /// ClassValue, SkillValue and AudioEventList.
        /// </summary>
        public IntervalRateGameData IntervalRate { get; private set; }
        public Guid IntervalRateID { get; private set; }
        public bool StackedChildrenApplyEffects { get; private set; }
        /// <summary>
        /// Built by GameDataObject.ParseConditional and left untouched by UpdateReferences.
        /// </summary>
        public ConditionalExpression InclusionConditions { get; private set; }
        /// <summary>
        /// These three nested structures are created fresh when Parse finds them, but neither
        /// UpdateReferences nor InitEmptyComponent sets them. They stay null when absent from the
        /// JSON, including on Empty.
        /// </summary>
        public PrerequisiteData ApplicationPrerequisites { get; set; }
        public StatusEffectTrigger TriggerAdjustment { get; set; }
        public StatusEffectLevelScaling PowerLevelScaling { get; set; }
        public bool IsHostile { get; private set; }
        public bool ClearOnCombatEnd { get; private set; }
        public bool ClearOnRest { get; private set; }
        public bool ClearOnFoodRest { get; private set; }
        public bool ClearWhenAttacks { get; private set; }
        public bool ClearOnDeath { get; private set; }
        public bool HideFromCombatTooltip { get; private set; }
        public bool HideFromCombatLog { get; private set; }
        public bool HideFromUI { get; private set; }
        public bool HideIfNoValue { get; private set; }
        /// <summary>
        /// Array from ParseArray; null when the JSON has no VisualEffects property, and null on
        /// Empty.
        /// </summary>
        public StatusEffectVisualEffect[] VisualEffects { get; set; }
        public MaterialReplacementGameData MaterialReplacement { get; private set; }
        public Guid MaterialReplacementID { get; private set; }
        public StatusEffectAttackFilter AttackFilter { get; set; }
        public StatusEffectAttackTargetFilter AttackTargetFilter { get; set; }
        public float ExtraValue { get; private set; }
        public float OverridePenetration { get; private set; }
        public DamageType DamageTypeValue { get; private set; }
        public KeywordGameData KeywordValue { get; private set; }
        public Guid KeywordValueID { get; private set; }
        public Race RaceValue { get; private set; }
        public StatusEffectType StatusEffectTypeValue { get; private set; }
        public ItemGameData ItemValue { get; private set; }
        public Guid ItemValueID { get; private set; }
        public AfflictionTypeGameData AfflictionTypeValue { get; private set; }
        public Guid AfflictionTypeValueID { get; private set; }
        /// <summary>
        /// After UpdateReferences it holds one entry per StatusEffectsValueIDs element, in the same
        /// order. StatusEffectGameData.Empty stands in for each empty or unresolved ID.
        /// </summary>
        public List<StatusEffectGameData> StatusEffectsValue { get; private set; }
        public List<Guid> StatusEffectsValueIDs { get; private set; }
        public AttackBaseGameData AttackValue { get; private set; }
        public Guid AttackValueID { get; private set; }
        public OverrideAttackValue AttackOverrideValue { get; private set; }
        public StatusEffectEventType EventValue { get; private set; }
        public CharacterClassGameData ClassValue { get; private set; }
        public Guid ClassValueID { get; private set; }
        public WeaponType WeaponTypeValue { get; private set; }
        public HitType AttackHitType { get; private set; }
        public SkillGameData SkillValue { get; private set; }
        public Guid SkillValueID { get; private set; }
        public StatusEffectAudioEventListGameData AudioEventList { get; private set; }
        public Guid AudioEventListID { get; private set; }
        /// <summary>
        /// Both bounds are stored as read; nothing compares the minimum with the maximum.
        /// </summary>
        public int BedRestDaysMinimum { get; private set; }
        public int BedRestDaysMaximum { get; private set; }


        /// <summary>
        /// Must run after Parse, since it reads the ID properties that Parse fills. Each single ID
        /// is looked up and cast with as, so both a missing object and an object of another type
        /// give null, which is then replaced by the target type's Empty. After this call none of
        /// the nine resolved references is null.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            IntervalRate = gameDataManager.GetGameDataObject(IntervalRateID) as IntervalRateGameData;
            if (IntervalRate == null)
            {
                IntervalRate = IntervalRateGameData.Empty;
            }
            MaterialReplacement = gameDataManager.GetGameDataObject(MaterialReplacementID) as MaterialReplacementGameData;
            if (MaterialReplacement == null)
            {
                MaterialReplacement = MaterialReplacementGameData.Empty;
            }
            KeywordValue = gameDataManager.GetGameDataObject(KeywordValueID) as KeywordGameData;
            if (KeywordValue == null)
            {
                KeywordValue = KeywordGameData.Empty;
            }
            ItemValue = gameDataManager.GetGameDataObject(ItemValueID) as ItemGameData;
            if (ItemValue == null)
            {
                ItemValue = ItemGameData.Empty;
            }
            AfflictionTypeValue = gameDataManager.GetGameDataObject(AfflictionTypeValueID) as AfflictionTypeGameData;
            if (AfflictionTypeValue == null)
            {
                AfflictionTypeValue = AfflictionTypeGameData.Empty;
            }
            AttackValue = gameDataManager.GetGameDataObject(AttackValueID) as AttackBaseGameData;
            if (AttackValue == null)
            {
                AttackValue = AttackBaseGameData.Empty;
            }
            ClassValue = gameDataManager.GetGameDataObject(ClassValueID) as CharacterClassGameData;
            if (ClassValue == null)
            {
                ClassValue = CharacterClassGameData.Empty;
            }
            SkillValue = gameDataManager.GetGameDataObject(SkillValueID) as SkillGameData;
            if (SkillValue == null)
            {
                SkillValue = SkillGameData.Empty;
            }
            AudioEventList = gameDataManager.GetGameDataObject(AudioEventListID) as StatusEffectAudioEventListGameData;
            if (AudioEventList == null)
            {
                AudioEventList = StatusEffectAudioEventListGameData.Empty;
            }

            // The list is replaced rather than appended to, so a second call does not duplicate
            // entries, and a null KeywordsIDs leaves it empty.
            Keywords = new List<KeywordGameData>();
            if (KeywordsIDs != null)
            {
                for (int i = 0; i < KeywordsIDs.Count; i++)
                {
                    // Guid.Empty is not looked up but still gets a placeholder, which keeps
                    // Keywords[i] aligned with KeywordsIDs[i]. For example, IDs {k1, Guid.Empty,
                    // unknown} give {K1, Empty, Empty}, which is three entries.
                    if (KeywordsIDs[i] != Guid.Empty)
                    {
                        KeywordGameData child = gameDataManager.GetGameDataObject(KeywordsIDs[i]) as KeywordGameData;
                        if (child != null)
                        {
                            Keywords.Add(child);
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

            // The same rebuild as Keywords, with StatusEffectGameData.Empty as the placeholder.
            StatusEffectsValue = new List<StatusEffectGameData>();
            if (StatusEffectsValueIDs != null)
            {
                for (int i = 0; i < StatusEffectsValueIDs.Count; i++)
                {
                    if (StatusEffectsValueIDs[i] != Guid.Empty)
                    {
                        StatusEffectGameData child = gameDataManager.GetGameDataObject(StatusEffectsValueIDs[i]) as StatusEffectGameData;
                        if (child != null)
                        {
                            StatusEffectsValue.Add(child);
                        }
                        else
                        {
                            StatusEffectsValue.Add(StatusEffectGameData.Empty);
                        }
                    }
                    else
                    {
                        StatusEffectsValue.Add(StatusEffectGameData.Empty);
                    }
                }
            }

            // Each nested structure resolves its own references. All three must be non-null here;
            // InitEmptyComponent ensures that for Empty, while Parse sets them only when their
            // properties appear in the JSON.
            DynamicValue.UpdateReferences(gameDataManager);
            AttackFilter.UpdateReferences(gameDataManager);
            AttackTargetFilter.UpdateReferences(gameDataManager);
        }

        /// <summary>
        /// Presets the shared Empty instance so that UpdateReferences can run on it. Every
        /// resolvable reference points at its type's Empty, both lists are empty, the three filters
        /// exist and both description IDs are -1. IDs, enums, numbers, flags, VisualEffects and the
        /// other nested structures keep their defaults.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            IntervalRate = IntervalRateGameData.Empty;
            MaterialReplacement = MaterialReplacementGameData.Empty;
            KeywordValue = KeywordGameData.Empty;
            ItemValue = ItemGameData.Empty;
            AfflictionTypeValue = AfflictionTypeGameData.Empty;
            AttackValue = AttackBaseGameData.Empty;
            ClassValue = CharacterClassGameData.Empty;
            SkillValue = SkillGameData.Empty;
            AudioEventList = StatusEffectAudioEventListGameData.Empty;

            Keywords = new List<KeywordGameData>();
            StatusEffectsValue = new List<StatusEffectGameData>();

            DynamicValue = new StatusEffectDynamicValueAdjustment();
            AttackFilter = new StatusEffectAttackFilter();
            AttackTargetFilter = new StatusEffectAttackTargetFilter();

            OverrideDescriptionString = -1;
            OverrideDescriptionStringTactical = -1;
        }

        /// <summary>
        /// Reads tokens until an EndObject and assigns each recognised property from the value that
        /// follows its name, matched with case-sensitive string.Equals. Names that match no branch
        /// assign nothing. Properties absent from the JSON keep their previous values, so parsing
        /// into an already filled instance overwrites only what appears.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("StatusEffectType"))
                    {
                        // Enum.Parse needs the exact member name and throws on an unknown name or
                        // on null, which ReadAsString returns for a JSON null. Every enum property
                        // below is read this way.
                        StatusEffectType = (StatusEffectType)Enum.Parse(typeof(StatusEffectType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("OverrideDescriptionString"))
                    {
                        // ReadAsInt32 returns a nullable int, and .Value throws if the JSON value
                        // is null; every integer below is read the same way.
                        OverrideDescriptionString = jsonReader.ReadAsInt32().Value;
                    }
                    else
                    if (propertyName.Equals("OverrideDescriptionStringTactical"))
                    {
                        OverrideDescriptionStringTactical = jsonReader.ReadAsInt32().Value;
                    }
                    else
                    if (propertyName.Equals("UseStatusEffectValueAs"))
                    {
                        UseStatusEffectValueAs = (StatusEffectChildUsageType)Enum.Parse(typeof(StatusEffectChildUsageType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("BaseValue"))
                    {
                        // The number passes through decimal and is then narrowed to float, so a
                        // value such as 0.1 is stored as the nearest float. The other float
                        // properties follow the same path and also throw on a JSON null.
                        BaseValue = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("DynamicValue"))
                    {
                        // A new object is made before parsing so that nothing from an earlier
                        // parse carries over; GameDataStructure.Parse then fills it from the
                        // nested value.
                        DynamicValue = new StatusEffectDynamicValueAdjustment();
                        GameDataStructure.Parse(jsonReader, DynamicValue);
                    }
                    else
                    if (propertyName.Equals("KeywordsIDs"))
                    {
                        // Stored as parsed; turning these IDs into Keywords waits for
                        // UpdateReferences.
                        KeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else
                    if (propertyName.Equals("DurationType"))
                    {
                        DurationType = (StatusEffectDurationType)Enum.Parse(typeof(StatusEffectDurationType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("Duration"))
                    {
                        Duration = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("MaxStackQuantity"))
                    {
                        MaxStackQuantity = jsonReader.ReadAsInt32().Value;
                    }
                    else
                    if (propertyName.Equals("ApplicationBehavior"))
                    {
                        ApplicationBehavior = (StatusEffectApplyBehavior)Enum.Parse(typeof(StatusEffectApplyBehavior), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ApplicationType"))
                    {
                        ApplicationType = (StatusEffectApplyType)Enum.Parse(typeof(StatusEffectApplyType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("IntervalRateID"))
                    {
                        // new Guid throws on a malformed or null string, so every ID property must
                        // hold valid Guid text when present.
                        IntervalRateID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("StackedChildrenApplyEffects"))
                    {
                        // bool.Parse accepts true or false in any letter case and throws on
                        // anything else; all the flags below are read this way.
                        StackedChildrenApplyEffects = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("InclusionConditions"))
                    {
                        InclusionConditions = GameDataObject.ParseConditional(jsonReader);
                    }
                    else
                    if (propertyName.Equals("ApplicationPrerequisites"))
                    {
                        ApplicationPrerequisites = new PrerequisiteData();
                        GameDataStructure.Parse(jsonReader, ApplicationPrerequisites);
                    }
                    else
                    if (propertyName.Equals("TriggerAdjustment"))
                    {
                        TriggerAdjustment = new StatusEffectTrigger();
                        GameDataStructure.Parse(jsonReader, TriggerAdjustment);
                    }
                    else
                    if (propertyName.Equals("PowerLevelScaling"))
                    {
                        PowerLevelScaling = new StatusEffectLevelScaling();
                        GameDataStructure.Parse(jsonReader, PowerLevelScaling);
                    }
                    else
                    if (propertyName.Equals("IsHostile"))
                    {
                        IsHostile = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ClearOnCombatEnd"))
                    {
                        ClearOnCombatEnd = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ClearOnRest"))
                    {
                        ClearOnRest = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ClearOnFoodRest"))
                    {
                        ClearOnFoodRest = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ClearWhenAttacks"))
                    {
                        ClearWhenAttacks = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ClearOnDeath"))
                    {
                        ClearOnDeath = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("HideFromCombatTooltip"))
                    {
                        HideFromCombatTooltip = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("HideFromCombatLog"))
                    {
                        HideFromCombatLog = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("HideFromUI"))
                    {
                        HideFromUI = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("HideIfNoValue"))
                    {
                        HideIfNoValue = bool.Parse(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("VisualEffects"))
                    {
                        VisualEffects = GameDataObject.ParseArray<StatusEffectVisualEffect>(jsonReader);
                    }
                    else
                    if (propertyName.Equals("MaterialReplacementID"))
                    {
                        MaterialReplacementID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("AttackFilter"))
                    {
                        AttackFilter = new StatusEffectAttackFilter();
                        GameDataStructure.Parse(jsonReader, AttackFilter);
                    }
                    else
                    if (propertyName.Equals("AttackTargetFilter"))
                    {
                        AttackTargetFilter = new StatusEffectAttackTargetFilter();
                        GameDataStructure.Parse(jsonReader, AttackTargetFilter);
                    }
                    else
                    if (propertyName.Equals("ExtraValue"))
                    {
                        ExtraValue = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("OverridePenetration"))
                    {
                        OverridePenetration = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("DamageTypeValue"))
                    {
                        DamageTypeValue = (DamageType)Enum.Parse(typeof(DamageType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("KeywordValueID"))
                    {
                        KeywordValueID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("RaceValue"))
                    {
                        RaceValue = (Race)Enum.Parse(typeof(Race), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("StatusEffectTypeValue"))
                    {
                        StatusEffectTypeValue = (StatusEffectType)Enum.Parse(typeof(StatusEffectType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ItemValueID"))
                    {
                        ItemValueID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("AfflictionTypeValueID"))
                    {
                        AfflictionTypeValueID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("StatusEffectsValueIDs"))
                    {
                        // Kept as raw IDs until UpdateReferences fills StatusEffectsValue from
                        // them.
                        StatusEffectsValueIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else
                    if (propertyName.Equals("AttackValueID"))
                    {
                        AttackValueID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("AttackOverrideValue"))
                    {
                        AttackOverrideValue = (OverrideAttackValue)Enum.Parse(typeof(OverrideAttackValue), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("EventValue"))
                    {
                        EventValue = (StatusEffectEventType)Enum.Parse(typeof(StatusEffectEventType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("ClassValueID"))
                    {
                        ClassValueID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("WeaponTypeValue"))
                    {
                        WeaponTypeValue = (WeaponType)Enum.Parse(typeof(WeaponType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("AttackHitType"))
                    {
                        AttackHitType = (HitType)Enum.Parse(typeof(HitType), jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("SkillValueID"))
                    {
                        SkillValueID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("AudioEventListID"))
                    {
                        AudioEventListID = new Guid(jsonReader.ReadAsString());
                    }
                    else
                    if (propertyName.Equals("BedRestDaysMinimum"))
                    {
                        BedRestDaysMinimum = jsonReader.ReadAsInt32().Value;
                    }
                    else
                    if (propertyName.Equals("BedRestDaysMaximum"))
                    {
                        BedRestDaysMaximum = jsonReader.ReadAsInt32().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Stops at the first EndObject the loop itself reads. Tokens that are neither
                    // a property name nor EndObject, such as the value of an unrecognised name,
                    // are passed over.
                    break;
                }
            }
        }
    }
}
