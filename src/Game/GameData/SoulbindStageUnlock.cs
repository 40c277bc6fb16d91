/*
 * Describes one condition for unlocking a soulbind stage: a target value and stat type, optional
 * damage type, hit type and status effect requirements, prerequisites, a conditional expression,
 * and a string id that overrides the requirement text. Parse reads these from one JSON object but
 * stores the status effect only as a Guid. UpdateReferences, which SoulbindStage.UpdateReferences
 * calls for each unlock, then turns that Guid into a StatusEffectGameData.
 */
using System;
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;

namespace Game.GameData
{
    [GameDataInheritIgnore] public class SoulbindStageUnlock : GameDataStructure
    {
        public SoulbindStageUnlock()
        {

        }

        public float TargetValue { get; private set; }
        public SoulbindUnlockType StatType { get; private set; }
        public int OverrideRequirementString { get; private set; }  //  string id
        /// <summary>
        /// Always the Items table, matching the table that both GetOverrideRequirementString
        /// overloads read from.
        /// </summary>
        public StringTableType OverrideRequirementStringStringTable { get { return StringTableType.Items; } }
        /// <summary>
        /// Reads the override text from the Items table; InitEmptyComponent leaves the id at -1
        /// unless Parse replaces it.
        /// </summary>
        public string GetOverrideRequirementString()
        {
            return StringTableManager.GetText(StringTableType.Items, OverrideRequirementString);
        }
        public string GetOverrideRequirementString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, OverrideRequirementString, gender);
        }
        public DamageType RequireDamageType { get; private set; }
        public HitType RequireHitType { get; private set; }
        public StatusEffectGameData StatusEffectValue { get; private set; }
        [GameDataIgnore] public Guid StatusEffectValueID { get; private set; }
        public PrerequisiteData Prerequisites { get; set; }
        public ConditionalExpression Conditional { get; private set; }


        /// <summary>
        /// Looks up the Guid even when Parse never set it, in which case it is Guid.Empty. A null
        /// result, or an object of another type, is replaced by StatusEffectGameData.Empty rather
        /// than left null. Prerequisites and Conditional are left as Parse produced them.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            this.StatusEffectValue = gameDataManager.GetGameDataObject(StatusEffectValueID) as StatusEffectGameData;
            if (StatusEffectValue == null)
            {
                StatusEffectValue = StatusEffectGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            this.StatusEffectValue = StatusEffectGameData.Empty;
            this.OverrideRequirementString = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string valueStr = jsonReader.Value as string;

                        if (valueStr.Equals("TargetValue"))
                        {
                            // The number is read as a decimal and then narrowed to float; a null
                            // token makes .Value throw.
                            this.TargetValue = (float)jsonReader.ReadAsDecimal().Value;
                        }
                        else if (valueStr.Equals("StatType"))
                        {
                            // Enum.Parse is case-sensitive here and throws ArgumentException when
                            // the string names no SoulbindUnlockType member.
                            this.StatType = (SoulbindUnlockType)Enum.Parse(typeof(SoulbindUnlockType), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("OverrideRequirementString"))
                        {
                            this.OverrideRequirementString = jsonReader.ReadAsInt32().Value;
                        }
                        else if (valueStr.Equals("RequireDamageType"))
                        {
                            this.RequireDamageType = (DamageType)Enum.Parse(typeof(DamageType), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("RequireHitType"))
                        {
                            this.RequireHitType = (HitType)Enum.Parse(typeof(HitType), jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("StatusEffectValueID"))
                        {
                            // The string must be a valid Guid; null or malformed text makes the
                            // constructor throw.
                            this.StatusEffectValueID = new Guid(jsonReader.ReadAsString());
                        }
                        else if (valueStr.Equals("Prerequisites"))
                        {
                            // A fresh PrerequisiteData is created for each Prerequisites property,
                            // and the shared parser fills it in place.
                            this.Prerequisites = new PrerequisiteData();
                            GameDataStructure.Parse(jsonReader, this.Prerequisites);
                        }
                        else if (valueStr.Equals("Conditional"))
                        {
                            this.Conditional = GameDataObject.ParseConditional(jsonReader);
                        }
                        break;

                    case JsonToken.EndObject:
                        return;

                    default:
                        break;
                }
            }
        }
    }
}
