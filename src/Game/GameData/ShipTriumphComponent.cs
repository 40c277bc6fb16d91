/*
 * Holds a ship triumph's display data read from JSON: a string-table ID for its name, plus icon
 * and prefab strings. Parse fills these properties from one JSON object, and GetDisplayName turns
 * the stored ID into text through the Characters string table. Empty is a shared instance, built
 * lazily on first access, whose name ID is -1 instead of the int default of 0.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class ShipTriumphComponent : GameDataComponent
    {
        private static ShipTriumphComponent s_empty = null;

        public ShipTriumphComponent() { }

        public static ShipTriumphComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipTriumphComponent();
                    // InitEmptyComponent runs once, right after construction, so the cached
                    // instance already carries its -1 name ID before any caller sees it.
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        // DisplayName
        public int DisplayName
        {
            get;
            private set;
        }

        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Characters; }
        }

        /// <summary>
        /// Looks the stored ID up in the Characters table, the same table that
        /// DisplayNameStringTable reports, so the two stay consistent.
        /// </summary>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Characters, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            // Same lookup as the overload above, with the gender also passed to the string-table
            // lookup.
            return StringTableManager.GetText(StringTableType.Characters, DisplayName, gender);
        }

        // Icon
        public string Icon
        {
            get;
            private set;
        }

        // Prefab
        public string Prefab
        {
            get;
            private set;
        }

        protected override void InitEmptyComponent()
        {
            DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads tokens until the first EndObject; a scalar value under any other property name
            // is read past without being stored.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        // .Value on the nullable result throws if the JSON value is null, so
                        // DisplayName must be a number in the data.
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Icon"))
                    {
                        Icon = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Prefab"))
                    {
                        Prefab = jsonReader.ReadAsString();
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
