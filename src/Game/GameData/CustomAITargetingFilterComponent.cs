/*
 * Describes one AI targeting filter: string-table IDs for its current and older display text, and
 * the AutoTargetingType value it selects. Parse is the only code here that sets these values, and
 * the class has no references to resolve. The Empty instance, built on first use, marks both
 * string IDs as -1.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using UnityEngine;

    public class CustomAITargetingFilterComponent : GameDataComponent
    {
        static CustomAITargetingFilterComponent s_empty;

        public static CustomAITargetingFilterComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAITargetingFilterComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        #region Strings

        public int DisplayString
        {
            get;
            private set;
        }
        /// <summary>
        /// The current text comes from the CustomAI table while DisplayStringOld comes from Gui;
        /// each StringTable property names the table that its matching Get method reads.
        /// </summary>
        public StringTableType DisplayStringStringTable
        {
            get
            {
                return StringTableType.CustomAI;
            }
        }
        public string GetDisplayString()
        {
              return StringTableManager.GetText(StringTableType.CustomAI, DisplayString);
        }
        public string GetDisplayString(Gender gender)
        {
              return StringTableManager.GetText(StringTableType.CustomAI, DisplayString, gender);
        }

        public int DisplayStringOld { get; private set; }
        public StringTableType DisplayStringOldStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetDisplayStringOld()
        {
              return StringTableManager.GetText(StringTableType.Gui, DisplayStringOld);
        }
        public string GetDisplayStringOld(Gender gender)
        {
              return StringTableManager.GetText(StringTableType.Gui, DisplayStringOld, gender);
        }
        #endregion

        /// <summary>
        /// Parsed from the enum member's name; when the JSON lacks "TargetingFilter", it keeps the
        /// enum's default value of zero, and so does the Empty instance.
        /// </summary>
        public AutoTargetingType TargetingFilter
        {
            get;
            private set;
        }

        protected override void InitEmptyComponent()
        {
            // -1 marks both string IDs as unset.
            DisplayString = -1;
            DisplayStringOld = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Returns at the first EndObject; unknown property names are ignored.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("DisplayString"))
                    {
                        DisplayString = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("DisplayStringOld"))
                    {
                        DisplayStringOld = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("TargetingFilter"))
                    {
                        // Enum.Parse matches case-sensitively and accepts a member name or a
                        // numeric string. It throws ArgumentException for an unknown name, and
                        // ArgumentNullException when a JSON null gives a null string.
                        TargetingFilter = (AutoTargetingType)Enum.Parse(typeof(AutoTargetingType), jsonReader.ReadAsString());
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
