/*
 * Describes a named set of custom AI conditional scripts. Parse reads a CustomAI string-table ID,
 * a parsed conditional expression, a script-type enum and a category GUID from one JSON object.
 * UpdateReferences later resolves the GUID into a CustomAIConditionalCategoryGameData, falling
 * back to that type's Empty instance. The conditional expression is built entirely during Parse,
 * and UpdateReferences does not touch it.
 */
using Newtonsoft.Json;
using Onyx;
using OEIFormats.FlowCharts;
using System;

namespace Game.GameData
{
    public class CustomAIConditionalScriptSetComponent : GameDataComponent
    {
        #region Empty

        /// <summary>
        /// Created on first read of Empty and shared afterwards.
        /// </summary>
        private static CustomAIConditionalScriptSetComponent s_empty;
        public CustomAIConditionalScriptSetComponent() : base()
        {

        }

        public static CustomAIConditionalScriptSetComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIConditionalScriptSetComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields

        /// <summary>
        /// A CustomAI string-table ID, resolved by GetDisplayName.
        /// </summary>
        public int DisplayName { get; private set; }

        /// <summary>
        /// Always CustomAI, matching both GetDisplayName overloads.
        /// </summary>
        public StringTableType DisplayNameStringTable { get { return StringTableType.CustomAI; } }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.CustomAI, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.CustomAI, DisplayName, gender);
        }

        /// <summary>
        /// Built by ParseConditional during Parse. It stays null if the JSON has no
        /// ConditionalScripts key, and InitEmptyComponent does not set it.
        /// </summary>
        public ConditionalExpression ConditionalScripts { get; private set; }
        public CustomAIConditionalScriptType AIConditionalType { get; private set; }
        /// <summary>
        /// Null until UpdateReferences or InitEmptyComponent assigns it.
        /// </summary>
        public CustomAIConditionalCategoryGameData AIConditionalCategory { get; private set; }

        public Guid AIConditionalCategoryID { get; private set; }

        #endregion Fields

        #region Functions

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast gives null for an unknown ID or an object of another type; both cases
            // fall back to Empty.
            AIConditionalCategory = gameDataManager.GetGameDataObject(AIConditionalCategoryID) as CustomAIConditionalCategoryGameData;
            if (AIConditionalCategory == null)
            {
                AIConditionalCategory = CustomAIConditionalCategoryGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            AIConditionalCategory = CustomAIConditionalCategoryGameData.Empty;
            // -1 rather than the int default of 0.
            DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Move through the JSON data until we reach the end of the current object
            while (jsonReader.Read())
            {
                // Only process the property names - we skip over any other token
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Get the name of the JSON property
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        // ReadAsInt32 returns a nullable int, so a JSON null makes this cast
                        // throw.
                        DisplayName = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("ConditionalScripts"))
                    {
                        ConditionalScripts = ParseConditional(jsonReader);
                    }
                    else if (propertyName.Equals("AIConditionalType"))
                    {
                        // Enum.Parse is case-sensitive and throws ArgumentException for an unknown
                        // member name.
                        AIConditionalType = (CustomAIConditionalScriptType)Enum.Parse(typeof(CustomAIConditionalScriptType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AIConditionalCategoryID"))
                    {
                        // new Guid throws FormatException on a malformed string; the lookup
                        // happens only in UpdateReferences.
                        AIConditionalCategoryID = new Guid(jsonReader.ReadAsString());
                    }
                }
                // Stop when we have reached the end of the entry
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns at the first EndObject token this loop reaches.
                    return;
                }
            }
        }
        #endregion Functions
    }
}
