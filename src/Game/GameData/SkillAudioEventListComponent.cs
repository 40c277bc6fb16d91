/*
 * Holds one nested structure listing audio events for scripted interaction checks, read from a
 * single JSON property. Parse creates the structure and hands the reader on to the inherited
 * two-argument Parse to fill it. Empty is a lazily built shared instance.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class SkillAudioEventListComponent : GameDataComponent
    {
        private static SkillAudioEventListComponent s_empty = null;

        public static SkillAudioEventListComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SkillAudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public SkillAudioEventListComponent() { }

        /// <summary>
        /// Nothing in this class assigns it outside Parse and the public setter, so it stays null
        /// if the JSON lacks the property.
        /// </summary>
        public ScriptedInteractionCheckAudioEventListStructure ScriptedInteractionCheckAudioEventList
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

                    if (propertyName.Equals("ScriptedInteractionCheckAudioEventList"))
                    {
                        // A fresh structure is made each time the property appears, so a repeated
                        // property replaces the earlier one instead of merging into it.
                        ScriptedInteractionCheckAudioEventList = new ScriptedInteractionCheckAudioEventListStructure();
                        Parse(jsonReader, ScriptedInteractionCheckAudioEventList);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Parsing ends at the first EndObject this loop sees.
                    break;
                }
            }
        }
    }
}
