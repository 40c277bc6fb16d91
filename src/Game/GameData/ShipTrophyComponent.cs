/*
 * Holds a ship trophy's display data read from JSON: a string-table ID for its name and an icon
 * string. Parse fills both from one JSON object, and GetDisplayName resolves the ID through the
 * Gui string table rather than the Characters table. Empty is a lazily built shared instance whose
 * name ID is -1.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class ShipTrophyComponent : GameDataComponent
    {
        private static ShipTrophyComponent s_empty = null;

        public ShipTrophyComponent() { }

        public static ShipTrophyComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipTrophyComponent();
                    // Runs once when the cached instance is first created, setting the -1 name ID
                    // before it is returned.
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
            get { return StringTableType.Gui; }
        }

        public string GetDisplayName()
        {
            // Uses the Gui table, matching DisplayNameStringTable.
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }

        // Icon
        public string Icon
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
            // Loops until the first EndObject; scalar values of unrecognized properties are read
            // past and dropped.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        // A JSON null here makes .Value throw rather than leave the default.
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Icon"))
                    {
                        Icon = jsonReader.ReadAsString();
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
