/*
 * Describes which attacks a status effect applies to, and turns that description into display
 * text. Parse fills the settings and raw Guid IDs from one JSON object. UpdateReferences then
 * resolves ClassTypeID and KeywordsIDs into game data objects, using Empty placeholders for IDs it
 * cannot resolve. IsEmpty reports whether every compared setting holds its no-restriction value.
 * GetDisplayString builds a sentence from the set fields, a template chosen by Source, and the
 * intrinsic filters of a display style object. GetKeywordListString is static, and
 * StatusEffectAttackTargetFilter also uses it to render keyword lists.
 */
using GuiDisplayString = Game.GuiStrings;
using System;
using System.Text;
using System.Collections.Generic;
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;

namespace Game.GameData
{
    [GameDataInheritIgnore]
    [TypeReferenceResolve(typeof(StatusEffectAttackFilterDisplayGameData))]
    [TypeReferenceResolve(typeof(CharacterClassGameData))]
    [TypeDescriptionResolve(typeof(StatusEffectAttackFilterDisplayGameData))]
    [TypeDescriptionResolve(typeof(CharacterClassGameData))]
    public class StatusEffectAttackFilter : GameDataStructure
    {
        public StatusEffectAttackFilter()
        {
        }

        /// <summary>
        /// Only UpdateReferences or InitEmptyComponent builds this list. IsEmpty and
        /// GetDisplayString read its Count and enumerate it, so one of those must have run first.
        /// </summary>
        [GameDataIgnore] public List<KeywordGameData> Keywords { get; private set; }
        [GameDataIgnore] public List<Guid> KeywordsIDs { get; private set; }
        public LogicalOperator KeywordLogic { get; private set; }
        public Race Race { get; private set; }
        public bool IsKith { get; private set; }
        /// <summary>
        /// Treated as a ratio: GetDisplayString passes it to TextUtils.RatioAsPercent and shows the
        /// health clause only when the value is above 0.
        /// </summary>
        public Single HealthPercentage { get; private set; }
        public Operator HealthOperator { get; private set; }
        public AttackRangeCategory Range { get; private set; }
        public CharacterClassGameData ClassType { get; private set; }
        [GameDataIgnore] public Guid ClassTypeID { get; private set; }
        public AttackOriginCategory Source { get; private set; }
        public DefenseType DefendedBy { get; private set; }
        public bool Empowered { get; private set; }
        public bool Disengagement { get; private set; }
        public bool Stealthed { get; private set; }
        /// <summary>
        /// UseStealthLinger, Stealthed, PowerLevel, PowerLevelOperator, ChanceToApply,
        /// AttackHostility and TargetType are parsed but never appear in GetDisplayString's text.
        /// </summary>
        public bool UseStealthLinger { get; private set; }
        public Int32 PowerLevel { get; private set; }
        public Operator PowerLevelOperator { get; private set; }
        /// <summary>
        /// IsEmpty treats 1.0 as the neutral value. Nothing in this class sets the property except
        /// Parse, so a filter parsed without it keeps the float default of 0 and does not count as
        /// empty.
        /// </summary>
        public Single ChanceToApply { get; private set; }
        public HostilityType AttackHostility { get; private set; }
        public AttackTargetCategory TargetType { get; private set; }


        /// <summary>
        /// Run after Parse. ClassType is looked up even when ClassTypeID is Guid.Empty, and a null
        /// or wrongly typed result becomes CharacterClassGameData.Empty. Keywords is rebuilt on
        /// each call with one entry per ID, in order.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            ClassType = gameDataManager.GetGameDataObject(ClassTypeID) as CharacterClassGameData;
            if (ClassType == null)
            {
                ClassType = CharacterClassGameData.Empty;
            }

            Keywords = new List<KeywordGameData>();
            if (KeywordsIDs != null)
            {
                for (int i = 0; i < KeywordsIDs.Count; ++i)
                {
                    // For IDs [k1, Guid.Empty] where k1 resolves to a keyword, Keywords becomes
                    // [k1's object, KeywordGameData.Empty], so positions match KeywordsIDs; an
                    // unresolved ID also gets Empty.
                    if (KeywordsIDs[i] != Guid.Empty)
                    {
                        KeywordGameData temp_keyword = gameDataManager.GetGameDataObject(KeywordsIDs[i]) as KeywordGameData;
                        if (temp_keyword != null)
                        {
                            Keywords.Add(temp_keyword);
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

        /// <summary>
        /// Gives ClassType and Keywords usable values without JSON, so IsEmpty and GetDisplayString
        /// can run; KeywordsIDs stays null.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            ClassType = CharacterClassGameData.Empty;
            Keywords = new List<KeywordGameData>();
        }

        /// <summary>
        /// Uses the same token loop as the other structures: each recognized property reads its
        /// value at once, and the method returns at the first EndObject it reaches.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string valueStr = jsonReader.Value as string;

                        if (valueStr.Equals("KeywordsIDs"))
                        {
                            this.KeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
                        }
                        else if (valueStr.Equals("KeywordLogic"))
                        {
                            this.KeywordLogic = (LogicalOperator)Enum.Parse(typeof(LogicalOperator), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("Race"))
                        {
                            this.Race = (Race)Enum.Parse(typeof(Race), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("IsKith"))
                        {
                            // bool.Parse accepts true or false in any letter case; it throws
                            // FormatException for other text and ArgumentNullException for null.
                            this.IsKith = bool.Parse(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("HealthPercentage"))
                        {
                            this.HealthPercentage = (float)jsonReader.ReadAsDecimal().Value;
                        }
                        else if (valueStr.Equals("HealthOperator"))
                        {
                            this.HealthOperator = (Operator)Enum.Parse(typeof(Operator), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("Range"))
                        {
                            this.Range = (AttackRangeCategory)Enum.Parse(typeof(AttackRangeCategory), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("ClassTypeID"))
                        {
                            // Stored as a raw Guid; ClassType is only set from it in
                            // UpdateReferences.
                            this.ClassTypeID = new Guid(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("Source"))
                        {
                            this.Source = (AttackOriginCategory)Enum.Parse(typeof(AttackOriginCategory), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("DefendedBy"))
                        {
                            this.DefendedBy = (DefenseType)Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("Empowered"))
                        {
                            this.Empowered = bool.Parse(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("Disengagement"))
                        {
                            this.Disengagement = bool.Parse(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("Stealthed"))
                        {
                            this.Stealthed = bool.Parse(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("UseStealthLinger"))
                        {
                            this.UseStealthLinger = bool.Parse(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("PowerLevel"))
                        {
                            this.PowerLevel = jsonReader.ReadAsInt32().Value;
                        }
                        else if (valueStr.Equals("PowerLevelOperator"))
                        {
                            this.PowerLevelOperator = (Operator)Enum.Parse(typeof(Operator), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("ChanceToApply"))
                        {
                            this.ChanceToApply = (float)jsonReader.ReadAsDecimal().Value;
                        }
                        else if (valueStr.Equals("AttackHostility"))
                        {
                            this.AttackHostility = (HostilityType)Enum.Parse(typeof(HostilityType), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("TargetType"))
                        {
                            this.TargetType = (AttackTargetCategory)Enum.Parse(typeof(AttackTargetCategory), jsonReader.ReadAsString());
                        }
                        break;
                    case JsonToken.EndObject:
                        return;
                }
            }
        }

        /// <summary>
        /// True only when every listed field holds its no-restriction value. KeywordLogic,
        /// HealthOperator, PowerLevelOperator, UseStealthLinger and TargetType are not compared, so
        /// a filter that changes only those still counts as empty. A filter whose only non-default
        /// setting is ChanceToApply 0.5 is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Keywords.Count == 0
                    && Race == global::Game.GameData.Race.None
                    && IsKith == false
                    && HealthPercentage == 0f
                    && Range == AttackRangeCategory.None
                    && DataObject.IsNullOrEmpty(ClassType)
                    && Source == AttackOriginCategory.None
                    && DefendedBy == DefenseType.None
                    && Empowered == false
                    && Disengagement == false
                    && Stealthed == false
                    && PowerLevel == 0
                    && ChanceToApply == 1.0f
                    && AttackHostility == HostilityType.Default;
            }
        }

        /// <summary>
        /// Folds the keywords into one string. Starting from an empty string, each keyword that has
        /// a name is combined with the text so far through GuiStringTable.JoinFormat and the chosen
        /// format id. Keywords without a name are skipped, so an empty list, or one with no named
        /// keywords, returns string.Empty.
        /// </summary>
        public static string GetKeywordListString(IList<KeywordGameData> keywords, LogicalOperator op)
        {
            string resultStr = string.Empty;
            // LogicalOperator.And picks STATUS_EFFECT_ATTACK_FILTER_2; every other value, Or
            // included, picks STATUS_EFFECT_ATTACK_FILTER_1.
            int formatStringID = (op == LogicalOperator.And) ? GuiDisplayString.STATUS_EFFECT_ATTACK_FILTER_2 : GuiDisplayString.STATUS_EFFECT_ATTACK_FILTER_1;
            foreach (KeywordGameData keyword in keywords)
            {
                if (keyword.HasName())
                {
                    // For named keywords A and B, the calls are JoinFormat(id, empty string,
                    // adjective of A) and then JoinFormat(id, that result, adjective of B), each
                    // using the neuter adjective form.
                    resultStr = GuiStringTable.JoinFormat(formatStringID, resultStr, keyword.GetAdjective(Gender.Neuter));
                }
            }

            return resultStr;
        }

        /// <summary>
        /// Collects descriptive pieces in a fixed order, inserts them into a template chosen by
        /// Source, and then may add the defense type. displayStyle must be non-null, because its
        /// IntrinsicAttackFilters is read directly.
        /// </summary>
        public string GetDisplayString(StatusEffectAttackFilterDisplayGameData displayStyle)
        {
            List<string> lineComponents = new List<string>();

            // A zero or negative HealthPercentage leaves out the health clause; otherwise the
            // clause uses the operator's symbol and the ratio shown as a percentage.
            if (this.HealthPercentage > 0)
            {
                lineComponents.Add(StringUtility.Format(GuiStringTable.GetText(GuiDisplayString.ABILITY_FILTER_CHECK_HEALTH_FORMAT),
                    this.HealthOperator.GetSymbol(), TextUtils.RatioAsPercent(HealthPercentage)));
            }

            if (this.Empowered)
            {
                lineComponents.Add(GuiStringTable.GetText(GuiDisplayString.EMPOWERED));
            }

            if (this.Race != Race.None)
            {
                lineComponents.Add(CustomGameDataLookup.GetRace(this.Race).GetDisplayName());
            }

            if (this.IsKith)
            {
                lineComponents.Add(GuiStringTable.GetText(GuiDisplayString.KITH));
            }

            // Only Melee and Ranged add text; any other range value adds nothing.
            if (this.Range == AttackRangeCategory.Melee)
            {
                lineComponents.Add(GuiStringTable.GetText(GuiDisplayString.MELEE));
            }
            else if (this.Range == AttackRangeCategory.Ranged)
            {
                lineComponents.Add(GuiStringTable.GetText(GuiDisplayString.RANGED));
            }

            // Intrinsic filters from the display style come after race, kith and range and before
            // class and keywords, so this order fixes where they appear in the sentence.
            if (displayStyle.IntrinsicAttackFilters != null)
            {
                foreach (GuiDatabaseString guiDbString in displayStyle.IntrinsicAttackFilters)
                {
                    lineComponents.Add(guiDbString.GetString());
                }
            }

            if (!DataObject.IsNullOrEmpty(this.ClassType))
            {
                lineComponents.Add(this.ClassType.GetDisplayName());
            }

            // KeywordLogic decides how the keywords are joined; an empty result adds no component.
            string keywordString = StatusEffectAttackFilter.GetKeywordListString(this.Keywords, this.KeywordLogic);
            if (!string.IsNullOrEmpty(keywordString))
            {
                lineComponents.Add(keywordString);
            }

            //  tags that apply to attacks
            if (Disengagement)
            {
                lineComponents.Add(GuiStringTable.GetText(GuiDisplayString.DISENGAGEMENT));
            }

            string resultString;
            // None and ParentEquippable share the ANY_ATTACK template. Any Source value not listed
            // throws NotImplementedException, so a new AttackOriginCategory member needs its own
            // case here.
            switch (Source)
            {
                case AttackOriginCategory.None:
                case AttackOriginCategory.ParentEquippable:
                    resultString = GuiStringTable.GetText(GuiDisplayString.ANY_ATTACK);
                    break;

                case AttackOriginCategory.NonSpellAbility:
                    resultString = GuiStringTable.GetText(GuiDisplayString.ABILITY);
                    break;

                case AttackOriginCategory.ProficientWeapon:
                    resultString = GuiStringTable.GetText(GuiDisplayString.PROFICIENT_WEAPON);
                    break;

                case AttackOriginCategory.Spell:
                    resultString = GuiStringTable.GetText(GuiDisplayString.SPELL);
                    break;

                case AttackOriginCategory.TwoHandedWeapon:
                    resultString = GuiStringTable.GetText(GuiDisplayString.TWO_HANDED_WEAPON);
                    break;

				case AttackOriginCategory.Weapon:
                    resultString = GuiStringTable.GetText(GuiDisplayString.WEAPON);
                    break;

                case AttackOriginCategory.NonproficientWeapon:
					resultString = GuiStringTable.GetText(GuiDisplayString.NONPROFICIENT_WEAPON);
					break;

				default:
                    throw new NotImplementedException();
            }

            // The chosen template receives the components, joined by single spaces, as its format
            // argument.
            resultString = StringUtility.Format(resultString, TextUtils.Join(" ", lineComponents, true, false));

            // A defense type always wraps the text with PREREQUISITE_BY, even when no components
            // were collected.
            if (DefendedBy != DefenseType.None)
            {
                resultString = GuiStringTable.Format(GuiDisplayString.PREREQUISITE_BY, resultString, GuiStringTable.GetDefenseTypeString(DefendedBy));
            }
            else if (lineComponents.Count == 0)
            {
                if (Source == AttackOriginCategory.None || Source == AttackOriginCategory.ParentEquippable)
                {
                    resultString = string.Empty;
                }
            }

            return resultString;
        }
    }
}
