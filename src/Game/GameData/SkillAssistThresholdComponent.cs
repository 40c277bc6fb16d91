/*
 * Holds an array of skill assist thresholds that Parse reads from the AssistThresholds property of
 * one JSON object. Empty is a lazily built shared instance.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class SkillAssistThresholdComponent : GameDataComponent
    {
        private static SkillAssistThresholdComponent s_empty = null;

        public SkillAssistThresholdComponent() { }

        public static SkillAssistThresholdComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SkillAssistThresholdComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Nothing in this class assigns this array outside Parse and its public setter, so it
        /// stays null when the JSON lacks the property, and also on Empty.
        /// </summary>
        public SkillAssist[] AssistThresholds
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("AssistThresholds"))
                    {
                        // Each occurrence of the property replaces any array parsed before it.
                        AssistThresholds = ParseArray<SkillAssist>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
