/*
 * Holds status-effect, visual-effect and audio data records that are each filled from JSON by a
 * forward-only Parse loop. Parse stops at the EndObject token that closes the record. GUID fields
 * read during Parse are resolved into object references by UpdateReferences, which falls back to
 * each referenced type's Empty instance when the lookup fails. InitEmptyComponent gives the same
 * Empty references, plus -1 string-table IDs, to records that set it.
 * StatusEffectDynamicValueAdjustment turns a live caster or target stat into a bonus on an
 * AdjustedValue and logs it in a StatBreakdown, and StatusEffectLevelScaling passes itself and its
 * adjustment amounts to LevelScaling.
 */
using System;
using Game.GameData;
using UnityEngine;
using Onyx;
using Newtonsoft.Json;


namespace Game.GameData
{
    /// <summary>
    /// Derives a number from the caster or target according to Stat, scales it by MultiplyBy and
    /// folds it into an AdjustedValue using Operator; SkillData and Class are consulted only by the
    /// Stat cases that need them.
    /// </summary>
    public class StatusEffectDynamicValueAdjustment : GameDataStructure
    {
        public StatusEffectDynamicValueAdjustment()
            : base()
        {
        }

        /// <summary>
        /// Selects the source AdjustValue reads; None returns the value untouched, and any member
        /// the switch does not list throws NotImplementedException.
        /// </summary>
        public StatusEffectValueType Stat { get; private set; }
        public SkillGameData SkillData { get; private set; }
        /// <summary>
        /// SkillDataID and ClassID are what Parse stores; SkillData and Class hold Empty or null
        /// until UpdateReferences resolves these IDs, so AdjustValue depends on that step having
        /// run.
        /// </summary>
        public Guid SkillDataID { get; private set; }
        public CharacterClassGameData Class { get; private set; }
        public Guid ClassID { get; private set; }
        /// <summary>
        /// Applied to every computed stat before the operator; if the JSON omits it, the float
        /// default of 0 reduces every stat to 0.
        /// </summary>
        public float MultiplyBy { get; private set; }
        public StatusEffectStatModOperatorType Operator { get; private set; }

        /// <summary>
        /// The "as" casts yield null both when the ID is unknown and when it names an object of
        /// another type; either way the Empty placeholder is stored, so AdjustValue never
        /// dereferences a null SkillData or Class.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            SkillData = gameDataManager.GetGameDataObject(SkillDataID) as SkillGameData;
            if (SkillData == null)
            {
                SkillData = SkillGameData.Empty;
            }
            Class = gameDataManager.GetGameDataObject(ClassID) as CharacterClassGameData;
            if (Class == null)
            {
                Class = CharacterClassGameData.Empty;
            }
        }

        /// <summary>
        /// Gives the two references their Empty placeholders, the same fallbacks UpdateReferences
        /// uses.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            SkillData = SkillGameData.Empty;
            Class = CharacterClassGameData.Empty;
        }

        /// <summary>
        /// Reads tokens until the EndObject closing this record; each recognised property name
        /// pulls its value with the matching ReadAs call, and tokens under names not listed here
        /// are passed over by the loop.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("Stat"))
                    {
                        // Enum.Parse is case-sensitive and throws on a name the enum lacks, so a
                        // mistyped stat name fails the load rather than defaulting.
                        Stat = (StatusEffectValueType)Enum.Parse(typeof(StatusEffectValueType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SkillDataID"))
                    {
                        // The Guid constructor throws FormatException on malformed text, and the
                        // same applies to the ClassID below.
                        SkillDataID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ClassID"))
                    {
                        ClassID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("MultiplyBy"))
                    {
                        // ReadAsDecimal returns a nullable; a JSON null makes .Value throw, and
                        // the decimal-to-float cast can round the stored multiplier.
                        MultiplyBy = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("Operator"))
                    {
                        Operator = (StatusEffectStatModOperatorType)Enum.Parse(typeof(StatusEffectStatModOperatorType), jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    // Stopping here leaves the reader on this record's EndObject, so the caller
                    // continues with the next token after it.
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the adjusted value, and for most stats adds one labelled entry to breakdown. For
        /// example, Stat=InverseHealthRatio on a target at 0.25 health gives 0.75; with MultiplyBy
        /// 2 and Operator Add, 1.5 is added at the AddBaseValue stage under the health label.
        /// </summary>
        public AdjustedValue AdjustValue(AdjustedValue value, CharacterStats caster, CharacterStats target, StatBreakdown breakdown)
        {
            float statValue = 0.0f;
            string breakdownMessage = string.Empty;
            switch (Stat)
            {
                case StatusEffectValueType.None:
                {
                    // No change.
                    return value;
                }
                // Scores the caster's own skill named by SkillData, passing null as the second
                // argument, and labels the entry with that skill's display name.
                case StatusEffectValueType.SkillValue:
                {
                    statValue = caster.CalculateSkill(SkillData, null);
                    breakdownMessage = IDisplayNameUtilities.GetName(SkillData);
                }
                break;

                // Uses the caster's accrued resource for Class. If Class resolved to the Empty
                // placeholder, the result is whatever the caster reports for that placeholder.
                case StatusEffectValueType.AccruedResource:
                {
                    statValue = caster.GetAccruedResource(Class);
                    breakdownMessage = Class.GetAccruedResourceName();
                }
                break;

                // Reads the caster's remaining power-pool points for Class, labelled with that
                // class's pool name.
                case StatusEffectValueType.PowerPool:
                {
                    statValue = caster.GetClassPowerPoolPointsAvailable(Class);
                    breakdownMessage = Class.GetPowerPoolName();
                }
                break;

                case StatusEffectValueType.PrimaryWeapon:
                {
                    // A missing primary attack leaves statValue at 0 and the label empty, yet the
                    // operator switch below still runs with that 0.
                    if (caster.PrimaryAttack != null)
                    {
                        // The value is whatever RollDamage returns for the caster's attack at this
                        // moment, so it is recomputed on every AdjustValue call.
                        statValue = caster.PrimaryAttack.AttackData.DamageData.RollDamage(caster, caster.PrimaryAttack);
                        breakdownMessage = IDisplayNameUtilities.GetName(caster.PrimaryAttack);
                    }
                }
                break;

                case StatusEffectValueType.SecondaryWeapon:
                {
                    // Same as the primary weapon case, using the secondary attack; a null
                    // secondary attack leaves statValue at 0.
                    if (caster.SecondaryAttack != null)
                    {
                        statValue = caster.SecondaryAttack.AttackData.DamageData.RollDamage(caster, caster.SecondaryAttack);
                        breakdownMessage = IDisplayNameUtilities.GetName(caster.SecondaryAttack);
                    }
                }
                break;

                case StatusEffectValueType.Deity:
                {
                    // Multiplier from Religion for the caster, labelled with the caster's deity
                    // name.
                    statValue = Religion.GetDeityMultiplier(caster);
                    breakdownMessage = IDisplayNameUtilities.GetName(caster.Deity);
                }
                break;

                case StatusEffectValueType.PaladinOrder:
                {
                    // Same pattern as Deity, with the caster's paladin order supplying both the
                    // multiplier and the label.
                    statValue = Religion.GetPaladinOrderMultiplier(caster);
                    breakdownMessage = IDisplayNameUtilities.GetName(caster.PaladinOrder);
                }
                break;

                case StatusEffectValueType.Health:
                {
                    // Unlike the caster-based cases above, this reads the target's Health
                    // component; the label text is still chosen by the caster's gender.
                    var health = ComponentUtils.GetComponent<Health>(target);
                    // The implicit bool test treats a missing component as false, leaving
                    // statValue at 0 and the label empty.
                    if (health)
                    {
                        // The ratio is used directly, so a target at half health contributes 0.5
                        // before MultiplyBy.
                        statValue = health.CurrentHealthRatio;
                        breakdownMessage = GuiStringTable.GetText(1469, caster.Gender);
                    }
                }
                break;

                case StatusEffectValueType.InverseHealthRatio:
                {
                    var health = ComponentUtils.GetComponent<Health>(target);
                    if (health)
                    {
                        // Mirrors the Health case: a target at 0.25 health gives 0.75, and a
                        // full-health target gives 0. Both cases share the same label.
                        statValue = (1.0f - health.CurrentHealthRatio);
                        breakdownMessage = GuiStringTable.GetText(1469, caster.Gender);
                    }
                }
                break;

                case StatusEffectValueType.EngagedTargets:
                {
                    // number of enemies I'm engaged with.
                    AIController aiSelf = ComponentUtils.GetComponent<AIController>(target);
                    // A target without an AIController contributes 0 for this case and the two
                    // counting cases below.
                    if (aiSelf)
                    {
                        // The count of the target's EngagedEnemies list, converted to float; three
                        // engaged enemies give 3.
                        statValue = aiSelf.EngagedEnemies.Count;
                        breakdownMessage = GuiStringTable.GetText(5001, caster.Gender);
                    }
                }
                break;

                case StatusEffectValueType.ThreatenedTargets:
                {
                    // number of enemies in my threatened list.
                    AIController aiSelf = ComponentUtils.GetComponent<AIController>(target);
                    if (aiSelf)
                    {
                        // Counts the target's ThreatenedEnemies list instead, with its own label.
                        statValue = aiSelf.ThreatenedEnemies.Count;
                        breakdownMessage = GuiStringTable.GetText(5002, caster.Gender);
                    }
                }
                break;

                case StatusEffectValueType.EngagedBy:
                {
                    // number of enemies engaging me.
                    AIController aiSelf = ComponentUtils.GetComponent<AIController>(target);
                    if (aiSelf)
                    {
                        // Counts the target's EngagedBy list, which is distinct from the
                        // EngagedEnemies list read above.
                        statValue = aiSelf.EngagedBy.Count;
                        breakdownMessage = GuiStringTable.GetText(5003, caster.Gender);
                    }
                }
                break;

                // Reads the target's class skill bonus for SkillData, not the caster's, and
                // fetches its label without a gender argument.
                case StatusEffectValueType.ClassSkillBonus:
                {
                    // Modifier associated with a class skill.
                    statValue = target.GetClassSkillBonus(SkillData, null);
                    breakdownMessage = GuiStringTable.GetText(305);
                }
                break;

                default:
                {
                    // Any Stat member without a case lands here and throws.
                    throw new NotImplementedException();
                }
            }

            // Make sure we have a valid statValue first.
            // We don't want to go through additional steps if we don't.
            if (float.IsInfinity(statValue))
            {
                // Positive and negative infinity both leave here; the original value is returned
                // and no breakdown entry is recorded.
                return value;
            }

            // Apply any multiplier to the statValue before applying to our AdjustedValue.
            statValue *= MultiplyBy;

            // Scaling happens before the operator. For example, a stat of 9 with MultiplyBy 4
            // becomes 36, so MultiplySquareRoot multiplies by 6, not by 3×4.
            switch (Operator)
            {
                case StatusEffectStatModOperatorType.Add:
                {
                    // The breakdown helper records the bonus under breakdownMessage and returns
                    // the amount, which is then added at the AddBaseValue stage.
                    return value.Add(StatBreakdown.AddBaseValueAdditiveBonus(breakdown, statValue, breakdownMessage), StatBreakdown.AdditiveStage.AddBaseValue);
                }
                case StatusEffectStatModOperatorType.Multiply:
                {
                    // Same recording step, but the scaled stat becomes a multiplier at the
                    // MultiplyBaseValue stage.
                    return value.Multiply(StatBreakdown.AddBaseValueMultiplicativeBonus(breakdown, statValue, breakdownMessage), StatBreakdown.MultiplyStage.MultiplyBaseValue);
                }
                case StatusEffectStatModOperatorType.MultiplySquareRoot:
                {
                    // The square root is taken of the already-scaled value and applied at the same
                    // multiply stage as Multiply.
                    return value.Multiply(StatBreakdown.AddBaseValueMultiplicativeBonus(breakdown, Mathf.Sqrt(statValue), breakdownMessage), StatBreakdown.MultiplyStage.MultiplyBaseValue);
                }
                default:
                {
                    // Any other operator throws, with the operator name in the message.
                    throw new NotImplementedException("StatusEffectStatModOperatorType '" + Operator.ToString() + "'");
                }
            }
        }

        /// <summary>
        /// True only for the two weapon stats, the cases whose value comes from RollDamage.
        /// </summary>
        public bool IsWeaponScaling
        {
            get
            {
                return ((Stat == StatusEffectValueType.PrimaryWeapon) || (Stat == StatusEffectValueType.SecondaryWeapon));
            }
        }
    }


    /// <summary>
    /// Links a status-effect event type to two GUI string-table entries, a format string and a
    /// standalone string, and fetches them, optionally by gender.
    /// </summary>
    public class StatusEffectEventTypeMetadata : GameDataStructure
    {
        public StatusEffectEventTypeMetadata()
            : base()
        {
        }

        public StatusEffectEventType EventType { get; private set; }
        /// <summary>
        /// An integer ID into the GUI string table, not text; it is -1 when InitEmptyComponent has
        /// set the defaults.
        /// </summary>
        public int FormatString { get; private set; }
        /// <summary>
        /// This property always reports the Gui table, and the getter methods likewise pass Gui
        /// without reading it.
        /// </summary>
        public StringTableType FormatStringStringTable { get { return StringTableType.Gui; } }
        public string GetFormatString()
        {
            return StringTableManager.GetText(StringTableType.Gui, FormatString);
        }
        /// <summary>
        /// The gender overload passes gender to StringTableManager so it can pick a gendered text
        /// variant.
        /// </summary>
        public string GetFormatString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, FormatString, gender);
        }
        /// <summary>
        /// A second GUI string-table ID, read by the GetStandaloneString overloads in the same way
        /// as FormatString.
        /// </summary>
        public int StandaloneString { get; private set; }
        public StringTableType StandaloneStringStringTable { get { return StringTableType.Gui; } }
        public string GetStandaloneString()
        {
            return StringTableManager.GetText(StringTableType.Gui, StandaloneString);
        }
        public string GetStandaloneString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, StandaloneString, gender);
        }

        /// <summary>
        /// -1 marks both string IDs as unset until Parse supplies real ones.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            FormatString = -1;
            StandaloneString = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("EventType"))
                    {
                        EventType = (StatusEffectEventType)Enum.Parse(typeof(StatusEffectEventType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("FormatString"))
                    {
                        // ReadAsInt32 returns a nullable; a JSON null makes .Value throw instead
                        // of leaving -1.
                        FormatString = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("StandaloneString"))
                    {
                        StandaloneString = jsonReader.ReadAsInt32().Value;
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Pairs a keyword reference, resolved from KeywordID, with a chatter event type.
    /// </summary>
    public class StatusEffectKeywordToChatter : GameDataStructure
    {
        public StatusEffectKeywordToChatter()
            : base()
        {
        }

        public KeywordGameData Keyword { get; private set; }
        public Guid KeywordID { get; private set; }
        public ChatterEventType Chatter { get; private set; }

        /// <summary>
        /// A failed lookup or a non-keyword object falls back to KeywordGameData.Empty, so Keyword
        /// is non-null once this has run.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Keyword = gameDataManager.GetGameDataObject(KeywordID) as KeywordGameData;
            if (Keyword == null)
            {
                Keyword = KeywordGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            Keyword = KeywordGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("KeywordID"))
                    {
                        KeywordID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Chatter"))
                    {
                        // Case-sensitive parse; an unknown chatter name throws and stops the load.
                        Chatter = (ChatterEventType)Enum.Parse(typeof(ChatterEventType), jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Level-based scaling settings for a status effect; it passes itself as ILevelScalingData to
    /// LevelScaling, which computes the adjusted value and duration.
    /// </summary>
    public class StatusEffectLevelScaling : GameDataStructure, ILevelScalingData
    {
        public StatusEffectLevelScaling()
            : base()
        {
        }

        /// <summary>
        /// These four values are not read in this class; LevelScaling receives them through the
        /// ILevelScalingData passed as this.
        /// </summary>
        public bool UseCharacterLevel { get; private set; }
        public int BaseLevel { get; private set; }
        public int LevelIncrement { get; private set; }
        public int MaxLevel { get; private set; }
        public float ValueAdjustment { get; private set; }
        public float DurationAdjustment { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("UseCharacterLevel"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // any other text, including null.
                        UseCharacterLevel = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("BaseLevel"))
                    {
                        BaseLevel = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("LevelIncrement"))
                    {
                        LevelIncrement = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("MaxLevel"))
                    {
                        MaxLevel = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("ValueAdjustment"))
                    {
                        // The decimal is cast to float, so long decimal fractions can round.
                        ValueAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("DurationAdjustment"))
                    {
                        DurationAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// True only when both adjustments are exactly 0; the level settings play no part.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (ValueAdjustment == 0.0f) && (DurationAdjustment == 0.0f);
            }
        }

        /// <summary>
        /// Scales the effect value with ValueAdjustment, passing the ability's AbilityClass to
        /// LevelScaling; abilityData is dereferenced, so it must not be null.
        /// </summary>
        public AdjustedValue AdjustEffectValue(AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null)
        {
            return LevelScaling.AdjustValue(this, baseValue, ValueAdjustment, currentLevel, abilityData.AbilityClass, breakdown);
        }

        /// <summary>
        /// Same as the overload above, but with no ability to supply a class,
        /// CharacterClassGameData.Empty is passed in its place.
        /// </summary>
        public AdjustedValue AdjustEffectValue(AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
        {
            return LevelScaling.AdjustValue(this, baseValue, ValueAdjustment, currentLevel, CharacterClassGameData.Empty, breakdown);
        }

        /// <summary>
        /// Like AdjustEffectValue, but scales a duration with DurationAdjustment and the ability's
        /// class.
        /// </summary>
        public AdjustedValue AdjustDuration(AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null)
        {
            return LevelScaling.AdjustValue(this, baseValue, DurationAdjustment, currentLevel, abilityData.AbilityClass, breakdown);
        }

        /// <summary>
        /// Duration scaling without an ability; the class passed is CharacterClassGameData.Empty.
        /// </summary>
        public AdjustedValue AdjustDuration(AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
        {
            return LevelScaling.AdjustValue(this, baseValue, DurationAdjustment, currentLevel, CharacterClassGameData.Empty, breakdown);
        }
    }


    /// <summary>
    /// Configures when a status effect triggers and stops, how often, with what chance, and what
    /// value and duration adjustments apply.
    /// </summary>
    public class StatusEffectTrigger : GameDataStructure
    {
        public StatusEffectTrigger()
            : base()
        {
        }

        public StatusEffectEventType TriggerOnEvent { get; private set; }
        public StatusEffectEventType TriggerOffEvent { get; private set; }
        /// <summary>
        /// Like every bool in this record, this is read with bool.Parse, which accepts "true" or
        /// "false" in any case and throws otherwise.
        /// </summary>
        public bool ValidateWithAttackFilter { get; private set; }
        public float ParamValue { get; private set; }
        public float ValueAdjustment { get; private set; }
        public float DurationAdjustment { get; private set; }
        public bool ResetTriggerOnEffectTimeout { get; private set; }
        /// <summary>
        /// An integer read with ReadAsInt32; a JSON null for it makes .Value throw during Parse.
        /// </summary>
        public int MaxTriggerCount { get; private set; }
        public bool IgnoreMaxTriggerCount { get; private set; }
        public bool RemoveEffectAtMax { get; private set; }
        /// <summary>
        /// Stored exactly as parsed; nothing in this class checks its range.
        /// </summary>
        public float ChanceToTrigger { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("TriggerOnEvent"))
                    {
                        // Both event properties use case-sensitive Enum.Parse, so an unknown event
                        // name throws.
                        TriggerOnEvent = (StatusEffectEventType)Enum.Parse(typeof(StatusEffectEventType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("TriggerOffEvent"))
                    {
                        TriggerOffEvent = (StatusEffectEventType)Enum.Parse(typeof(StatusEffectEventType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ValidateWithAttackFilter"))
                    {
                        ValidateWithAttackFilter = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ParamValue"))
                    {
                        ParamValue = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("ValueAdjustment"))
                    {
                        ValueAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("DurationAdjustment"))
                    {
                        DurationAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("ResetTriggerOnEffectTimeout"))
                    {
                        ResetTriggerOnEffectTimeout = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("MaxTriggerCount"))
                    {
                        MaxTriggerCount = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("IgnoreMaxTriggerCount"))
                    {
                        IgnoreMaxTriggerCount = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("RemoveEffectAtMax"))
                    {
                        RemoveEffectAtMax = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ChanceToTrigger"))
                    {
                        ChanceToTrigger = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Only TriggerOnEvent decides emptiness; a trigger with None there counts as empty
        /// whatever its other fields hold.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (TriggerOnEvent == StatusEffectEventType.None);
            }
        }

        /// <summary>
        /// Returns string.Empty for every input; the effect argument is not read.
        /// </summary>
        public string GetString(string effect)
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// Describes how one status-effect type is shown and computed: its data and operator types,
    /// three GUI string IDs and two attack-filter display styles resolved from GUIDs.
    /// </summary>
    public class StatusEffectTypeData : GameDataStructure
    {
        public StatusEffectTypeData()
            : base()
        {
        }

        public StatusEffectType StatusEffectType { get; private set; }
        public StatusEffectDataType DataType { get; private set; }
        public StatusEffectStatModOperatorType OperatorType { get; private set; }
        /// <summary>
        /// This and the Wildcard and Tactical IDs below are integer keys into the GUI table; each
        /// stays -1 after InitEmptyComponent until Parse sets it.
        /// </summary>
        public int DisplayString { get; private set; }
        public StringTableType DisplayStringStringTable { get { return StringTableType.Gui; } }
        /// <summary>
        /// The plain getter passes no gender, while the overload below lets StringTableManager use
        /// one; the Wildcard and Tactical getters follow the same pattern.
        /// </summary>
        public string GetDisplayString()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayString);
        }
        public string GetDisplayString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayString, gender);
        }
        public int WildcardString { get; private set; }
        public StringTableType WildcardStringStringTable { get { return StringTableType.Gui; } }
        public string GetWildcardString()
        {
            return StringTableManager.GetText(StringTableType.Gui, WildcardString);
        }
        public string GetWildcardString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, WildcardString, gender);
        }
        public int TacticalString { get; private set; }
        public StringTableType TacticalStringStringTable { get { return StringTableType.Gui; } }
        public string GetTacticalString()
        {
            return StringTableManager.GetText(StringTableType.Gui, TacticalString);
        }
        public string GetTacticalString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, TacticalString, gender);
        }
        /// <summary>
        /// Null or Empty until UpdateReferences resolves AttackFilterDisplayStyleID; the
        /// target-filter pair below works the same way.
        /// </summary>
        public StatusEffectAttackFilterDisplayGameData AttackFilterDisplayStyle { get; private set; }
        public Guid AttackFilterDisplayStyleID { get; private set; }
        public StatusEffectAttackFilterDisplayGameData AttackTargetFilterDisplayStyle { get; private set; }
        public Guid AttackTargetFilterDisplayStyleID { get; private set; }

        /// <summary>
        /// Each style is looked up by its own ID. A missing or wrong-typed object becomes
        /// StatusEffectAttackFilterDisplayGameData.Empty, so neither reference is null afterwards.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            AttackFilterDisplayStyle = gameDataManager.GetGameDataObject(AttackFilterDisplayStyleID) as StatusEffectAttackFilterDisplayGameData;
            if (AttackFilterDisplayStyle == null)
            {
                AttackFilterDisplayStyle = StatusEffectAttackFilterDisplayGameData.Empty;
            }
            AttackTargetFilterDisplayStyle = gameDataManager.GetGameDataObject(AttackTargetFilterDisplayStyleID) as StatusEffectAttackFilterDisplayGameData;
            if (AttackTargetFilterDisplayStyle == null)
            {
                AttackTargetFilterDisplayStyle = StatusEffectAttackFilterDisplayGameData.Empty;
            }
        }

        /// <summary>
        /// Sets the same Empty styles UpdateReferences falls back to, and -1 for all three string
        /// IDs.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            AttackFilterDisplayStyle = StatusEffectAttackFilterDisplayGameData.Empty;
            AttackTargetFilterDisplayStyle = StatusEffectAttackFilterDisplayGameData.Empty;
            DisplayString = -1;
            WildcardString = -1;
            TacticalString = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("StatusEffectType"))
                    {
                        StatusEffectType = (StatusEffectType)Enum.Parse(typeof(StatusEffectType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DataType"))
                    {
                        DataType = (StatusEffectDataType)Enum.Parse(typeof(StatusEffectDataType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("OperatorType"))
                    {
                        // The same case-sensitive enum parse as DataType and StatusEffectType
                        // above; an unknown operator name throws.
                        OperatorType = (StatusEffectStatModOperatorType)Enum.Parse(typeof(StatusEffectStatModOperatorType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DisplayString"))
                    {
                        DisplayString = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("WildcardString"))
                    {
                        WildcardString = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("TacticalString"))
                    {
                        TacticalString = jsonReader.ReadAsInt32().Value;
                    }
                    else if(propertyName.Equals("AttackFilterDisplayStyleID"))
                    {
                        // A malformed GUID throws FormatException here and in the target-filter ID
                        // below.
                        AttackFilterDisplayStyleID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AttackTargetFilterDisplayStyleID"))
                    {
                        AttackTargetFilterDisplayStyleID = new Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Describes a visual effect by name and how it attaches: attach point, mode, mesh type,
    /// looping, and the effect event it is linked to.
    /// </summary>
    public class StatusEffectVisualEffect : GameDataStructure
    {
        public StatusEffectVisualEffect()
            : base()
        {
        }

        public string VisualEffect { get; private set; }
        public EffectAttachType AttachPoint { get; private set; }
        public EffectAttachMode AttachMode { get; private set; }
        public EffectMeshType MeshType { get; private set; }
        public bool Loop { get; private set; }
        public StatusEffectVisualEffectEvent Event { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("VisualEffect"))
                    {
                        // Stored exactly as read, with no check; a JSON null leaves this property
                        // null.
                        VisualEffect = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("AttachPoint"))
                    {
                        AttachPoint = (EffectAttachType)Enum.Parse(typeof(EffectAttachType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AttachMode"))
                    {
                        AttachMode = (EffectAttachMode)Enum.Parse(typeof(EffectAttachMode), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("MeshType"))
                    {
                        MeshType = (EffectMeshType)Enum.Parse(typeof(EffectMeshType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Loop"))
                    {
                        // bool.Parse here accepts "true" or "false" in any case and throws on
                        // other text.
                        Loop = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Event"))
                    {
                        // Case-sensitive parse into the visual-effect event enum; an unknown name
                        // throws.
                        Event = (StatusEffectVisualEffectEvent)Enum.Parse(typeof(StatusEffectVisualEffectEvent), jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Maps one stealth UI event type to an audio event name, both read from JSON.
    /// </summary>
    public class StealthUIAudioItem : GameDataStructure
    {
        public StealthUIAudioItem()
            : base()
        {
        }

        public StealthUIAudioEventType EventType { get; private set; }
        public string AudioEvent { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("EventType"))
                    {
                        EventType = (StealthUIAudioEventType)Enum.Parse(typeof(StealthUIAudioEventType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AudioEvent"))
                    {
                        // The audio event name is kept as raw text; a JSON null leaves it null.
                        AudioEvent = jsonReader.ReadAsString();
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Maps one stronghold event type to an audio event name, parsed the same way as
    /// StealthUIAudioItem.
    /// </summary>
    public class StrongholdAudioItem : GameDataStructure
    {
        public StrongholdAudioItem()
            : base()
        {
        }

        public StrongholdAudioEventType EventType { get; private set; }
        public string AudioEvent { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("EventType"))
                    {
                        // Case-sensitive parse into the stronghold audio event enum; an unknown
                        // name throws during load.
                        EventType = (StrongholdAudioEventType)Enum.Parse(typeof(StrongholdAudioEventType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AudioEvent"))
                    {
                        AudioEvent = jsonReader.ReadAsString();
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
