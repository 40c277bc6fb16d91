/*
 * Describes conditions on the target of an attack for a status effect, and renders them as display
 * text. Parse reads the settings and raw keyword IDs from one JSON object. UpdateReferences then
 * resolves KeywordsIDs into KeywordGameData objects, using Empty placeholders for IDs it cannot
 * resolve. IsEmpty checks the fields that mark a restriction. GetDisplayString builds a target
 * clause from health, distance, intrinsic style filters, race and kith, then adds keywords through
 * StatusEffectAttackFilter.GetKeywordListString.
 */
using GuiDisplayString = Game.GuiStrings;
using System;
using System.Collections.Generic;
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using System.Text;

namespace Game.GameData
{
    [GameDataInheritIgnore]
    [TypeDescriptionResolve(typeof(StatusEffectAttackFilterDisplayGameData))]
    [TypeDescriptionResolve(typeof(KeywordGameData))]
    public class StatusEffectAttackTargetFilter : GameDataStructure
    {
        public StatusEffectAttackTargetFilter()
        {
        }

        /// <summary>
        /// Only UpdateReferences or InitEmptyComponent fills this list. IsEmpty and
        /// GetDisplayString read its Count, so one of them must run before either.
        /// </summary>
        [GameDataIgnore] public List<KeywordGameData> Keywords { get; private set; }
        [GameDataIgnore] public List<Guid> KeywordsIDs { get; private set; }
        public LogicalOperator KeywordLogic { get; private set; }
        public Race Race { get; private set; }
        public bool IsKith { get; private set; }
        public Single HealthPercentage { get; private set; }
        public Operator HealthOperator { get; private set; }
        /// <summary>
        /// Shown only when above 0, formatted with DistanceOperator's symbol through
        /// TextUtils.FormatDistance.
        /// </summary>
        public Single Distance { get; private set; }
        public Operator DistanceOperator { get; private set; }
        /// <summary>
        /// HasDOT, IsMarked and TargetHostility count toward IsEmpty but never appear in the
        /// display text.
        /// </summary>
        public Boolean HasDOT { get; private set; }
        public Boolean IsMarked { get; private set; }
        public HostilityType TargetHostility { get; private set; }


        /// <summary>
        /// Run after Parse. Rebuilds Keywords on each call with one entry per ID, in order.
        /// Guid.Empty, and any ID that resolves to null or to a non-keyword, gives
        /// KeywordGameData.Empty; a null KeywordsIDs leaves an empty list.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Keywords = new List<KeywordGameData>();
            if (KeywordsIDs != null)
            {
                for (int i = 0; i < KeywordsIDs.Count; ++i)
                {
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
        /// Gives Keywords an empty list without JSON; the other fields keep their type defaults.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            Keywords = new List<KeywordGameData>();
        }

        /// <summary>
        /// Recognized properties are read as soon as their name is seen, any other name is passed
        /// over, and the method returns at the first EndObject token.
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
                        else if (valueStr.Equals("Distance"))
                        {
                            // The value is read as a decimal and narrowed to float; a null value
                            // makes .Value throw.
                            this.Distance = (float)jsonReader.ReadAsDecimal().Value;
                        }
                        else if (valueStr.Equals("DistanceOperator"))
                        {
                            this.DistanceOperator = (Operator)Enum.Parse(typeof(Operator), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("HasDOT"))
                        {
                            this.HasDOT = bool.Parse(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("IsMarked"))
                        {
                            this.IsMarked = bool.Parse(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("TargetHostility"))
                        {
                            this.TargetHostility = (HostilityType)Enum.Parse(typeof(HostilityType), jsonReader.ReadAsString());
                        }
                        break;
                    case JsonToken.EndObject:
                        return;
                }
            }
        }

        /// <summary>
        /// Operators and KeywordLogic are not compared, so a filter that only sets HealthOperator
        /// or DistanceOperator still counts as empty. Setting Distance to 5 alone makes it
        /// non-empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Keywords.Count == 0
                    && Race == global::Game.GameData.Race.None
                    && IsKith == false
                    && HealthPercentage == 0
                    && Distance == 0f
                    && HasDOT == false
                    && IsMarked == false
                    && TargetHostility == HostilityType.Default;
            }
        }

        /// <summary>
        /// Builds a target clause: collects components, wraps them in
        /// CHECK_ON_TARGET_NAME_OF_FORMAT, then adds keyword text with ATTACK_ON_TARGET_SPACED.
        /// With no components and no named keywords, the result is string.Empty. displayStyle must
        /// be non-null.
        /// </summary>
        public string GetDisplayString(StatusEffectAttackFilterDisplayGameData displayStyle)
        {
            List<string> lineComponents = new List<string>();

            if (this.HealthPercentage > 0)
            {
                lineComponents.Add(StringUtility.Format(GuiStringTable.GetText(GuiDisplayString.ABILITY_FILTER_CHECK_HEALTH_FORMAT),
                    HealthOperator.GetSymbol(), TextUtils.RatioAsPercent(HealthPercentage)));
            }

            if (Distance > 0)
            {
                lineComponents.Add(StringUtility.Format(GuiStringTable.GetText(GuiDisplayString.ABILITY_FILTER_CHECK_DISTANCE_FORMAT),
                    DistanceOperator.GetSymbol(), TextUtils.FormatDistance(Distance)));
            }

            // Unlike the attack filter, intrinsic style filters come before race and kith here, so
            // the word order differs between the two display strings.
            if (displayStyle.IntrinsicAttackFilters != null)
            {
                foreach (GuiDatabaseString guiDbString in displayStyle.IntrinsicAttackFilters)
                {
                    lineComponents.Add(guiDbString.GetString());
                }
            }

            if (this.Race != Race.None)
            {
                lineComponents.Add(CustomGameDataLookup.GetRace(this.Race).GetDisplayName());
            }

            if (IsKith)
            {
                lineComponents.Add(GuiStringTable.GetText(GuiDisplayString.KITH));
            }

            string resultString = string.Empty;
            if (lineComponents.Count > 0)
            {
                resultString = StringUtility.Format(GuiStringTable.GetText(GuiDisplayString.CHECK_ON_TARGET_NAME_OF_FORMAT),
                    TextUtils.Join(" ", lineComponents, true, false));
            }

            // The keyword step runs only for a non-empty list. A list holding only unnamed
            // keywords also yields empty text and adds nothing.
            if (Keywords.Count > 0)
            {
                string keywordString = StatusEffectAttackFilter.GetKeywordListString(Keywords, KeywordLogic);
                if (!string.IsNullOrEmpty(keywordString))
                {
                    // With no earlier components, the target template is filled with an empty
                    // string and trimmed of surrounding whitespace, so the keyword sentence still
                    // starts from that template's own text.
                    if (string.IsNullOrEmpty(resultString))
                        resultString = GuiStringTable.Format(GuiDisplayString.CHECK_ON_TARGET_NAME_OF_FORMAT, string.Empty).Trim();
                    resultString = GuiStringTable.Format(GuiDisplayString.ATTACK_ON_TARGET_SPACED,
                        resultString,
                        keywordString);
                }
            }

            return resultString;
        }
    }
}
