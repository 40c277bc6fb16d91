using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// This class represents a SCO game data time of day object.
    /// </summary>
    public class TimeOfDayStructure : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the TimeOfDayStructure class.
        /// </summary>
        public TimeOfDayStructure()
        {
        }

        #region Data Member Accessors
        /// <summary>
        /// Gets the time of day's display name string id
        /// </summary>
        public int DisplayName { get; private set; }

        /// <summary>
        /// Gets the StringTableType for this structure's display name.
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Gui; }
        }

        /// <summary>
        /// Gets the time of day's string from the string table.
        /// </summary>
        /// <returns>The requested text.</returns>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, this.DisplayName);
        }

        /// <summary>
        /// Gets the time of day's string from the string table.
        /// </summary>
        /// <param name="gender">The desired gender of the text.</param>
        /// <returns>The requested text.</returns>
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, this.DisplayName, gender);
        }

        /// <summary>
        /// Gets the time of day's ending hour.
        /// </summary>
        public int EndHour { get; private set; }
        #endregion

        #region GameDataStructure Overridden Functions
        /// <summary>
        /// Initializes the object to an empty object.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            this.DisplayName = -1;
        }

        /// <summary>
        /// Parses the json text and fill in all the data member variables for this instance.
        /// </summary>
        /// <param name="jsonReader">The jsonTextReader containing the json string.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("EndHour"))
                    {
                        this.EndHour = jsonReader.ReadAsInt32().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return; // Go 1 level back before exiting
                }
            }
        }
        #endregion
    }
}
