/*
 * Describes a ship upgrade: its type and flags, the visual data for the ship and for the world
 * map, stat bonuses, flag icons, and string-table IDs for its name and description. Parse fills
 * every property from one JSON object, turning the type and flags from enum names into values. The
 * name and description getters resolve their IDs through the Gui string table. Empty is a lazily
 * built shared instance whose two text IDs are -1.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class ShipUpgradeComponent : GameDataComponent
    {
        private static ShipUpgradeComponent s_empty = null;

        public ShipUpgradeComponent() { }

        public static ShipUpgradeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipUpgradeComponent();
                    // Runs once, when the cached instance is created, so its text IDs are -1
                    // before it is handed out.
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public ShipUpgradeType UpgradeType
        {
            get;
            private set;
        }

        /// <summary>
        /// Parsed from the VisualData property only; WorldMapVisualData is a separate array read
        /// from its own property, and this class never fills one from the other.
        /// </summary>
        public ShipUpgradeVisualData[] VisualData
        {
            get;
            set;
        }

        public ShipUpgradeVisualData[] WorldMapVisualData
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing in this class assigns this or the two visual arrays outside Parse and their
        /// public setters, so each stays null when its JSON property is absent, including on Empty.
        /// </summary>
        public ShipAttributeStat[] StatBonuses
        {
            get;
            set;
        }

        public ShipUpgradeFlags Flags
        {
            get;
            private set;
        }

        public string FlagIcon
        {
            get;
            private set;
        }

        public string FlagIconSmall
        {
            get;
            private set;
        }

        public string FlagIconCombat
        {
            get;
            private set;
        }

        // UpgradeDisplayName
        public int UpgradeDisplayName
        {
            get;
            private set;
        }

        public StringTableType UpgradeDisplayNameStringTable
        {
            get { return StringTableType.Gui; }
        }

        public string GetUpgradeDisplayName()
        {
            // Resolves the name ID through the Gui table, matching UpgradeDisplayNameStringTable.
            return StringTableManager.GetText(StringTableType.Gui, UpgradeDisplayName);
        }

        public string GetUpgradeDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, UpgradeDisplayName, gender);
        }


        // UpgradeDescriptionText
        public int UpgradeDescriptionText
        {
            get;
            private set;
        }

        public StringTableType UpgradeDescriptionTextStringTable
        {
            get { return StringTableType.Gui; }
        }

        public string GetUpgradeDescriptionText()
        {
            // Resolves the description ID through the Gui table, matching
            // UpgradeDescriptionTextStringTable.
            return StringTableManager.GetText(StringTableType.Gui, UpgradeDescriptionText);
        }

        public string GetUpgradeDescriptionText(Gender gender)
        {
            // Same lookup as the overload above, with the gender also passed to the string-table
            // lookup.
            return StringTableManager.GetText(StringTableType.Gui, UpgradeDescriptionText, gender);
        }

        protected override void InitEmptyComponent()
        {
            // Only the two text IDs are set; the arrays, icon strings, type and flags keep their
            // defaults.
            UpgradeDisplayName = -1;
            UpgradeDescriptionText = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("UpgradeType"))
                    {
                        // Enum.Parse here is case-sensitive and throws on a name that is not a
                        // ShipUpgradeType member; a numeric string is also accepted as a value.
                        UpgradeType = (ShipUpgradeType)Enum.Parse(typeof(ShipUpgradeType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("VisualData"))
                    {
                        VisualData = ParseArray<ShipUpgradeVisualData>(jsonReader);
                    }
                    else if (propertyName.Equals("WorldMapVisualData"))
                    {
                        WorldMapVisualData = ParseArray<ShipUpgradeVisualData>(jsonReader);
                    }
                    else if (propertyName.Equals("StatBonuses"))
                    {
                        StatBonuses = ParseArray<ShipAttributeStat>(jsonReader);
                    }
                    else if (propertyName.Equals("Flags"))
                    {
                        // Enum.Parse ORs together comma-separated names, so text such as "A, B"
                        // yields both values combined.
                        Flags = (ShipUpgradeFlags)Enum.Parse(typeof(ShipUpgradeFlags), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("FlagIcon"))
                    {
                        FlagIcon = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("FlagIconSmall"))
                    {
                        FlagIconSmall = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("FlagIconCombat"))
                    {
                        FlagIconCombat = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("UpgradeDisplayName"))
                    {
                        // A JSON null makes .Value throw, so this ID must be a number in the data.
                        UpgradeDisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("UpgradeDescriptionText"))
                    {
                        UpgradeDescriptionText = jsonReader.ReadAsInt32().Value;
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
