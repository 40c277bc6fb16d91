/*
 * Holds one usable-item entry: a numeric DisplayString id looked up in the Gui string table, a
 * DisplayConditional and a Script, each filled by Parse from the matching JSON property.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    /// <example>
    /// Example File Format:
    /// { 
    ///     "$type": "Game.GameData.UsableItemData, Game",
    ///     "DisplayString": 598,
    ///     "DisplayConditional": { },
    ///     "Script": { }
    /// }
    /// </example>
    public class UsableItemData : GameDataStructure
    {
        public UsableItemData()
        {
        }

        #region Properties
                
        /// <summary>
        /// Built from the "DisplayConditional" object by the inherited ParseConditional helper and
        /// left unset when the JSON omits it.
        /// </summary>
        public ConditionalExpression DisplayConditional { get; private set; }
        public int DisplayString { get; private set; }
        public StringTableType DisplayStringStringTable
        {
            get { return StringTableType.Gui; }
        }
        /// <summary>
        /// The id is resolved through StringTableManager on each call; for example DisplayString
        /// 598 from the sample JSON is looked up as entry 598 of the Gui table.
        /// </summary>
        public String GetDisplayString()
        {
            return StringTableManager.GetText(DisplayStringStringTable, DisplayString);
        }
        public String GetDisplayString(Gender gender)
        {
            // Same lookup, with a Gender argument passed to StringTableManager.
            return StringTableManager.GetText(DisplayStringStringTable, DisplayString, gender);
        }
        public ConditionalScript Script { get; private set; }

        protected override void InitEmptyComponent()
        {
            // -1 marks a blank instance that has no string id until Parse reads "DisplayString".
            DisplayString = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);

                    if (elementName.Equals("DisplayConditional"))
                    {
                        DisplayConditional = ParseConditional(jsonReader);
                    }
                    else if (elementName.Equals("DisplayString"))
                    {
                        // ReadAsInt32 returns a nullable int, so .Value throws
                        // InvalidOperationException when the JSON value is null.
                        DisplayString = jsonReader.ReadAsInt32().Value;
                    }
                    else if (elementName.Equals("Script"))
                    {
                        Script = ParseConditionalScript(jsonReader);
                    }
                }
                else if (JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
        #endregion
    }

}
