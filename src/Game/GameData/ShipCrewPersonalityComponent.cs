/*
 * Holds one crew personality: a Gui string id for its display name, an icon name and a
 * DisqualifyAsSpeaker flag. Parse fills them from JSON. GetDisplayName turns the id into text
 * through StringTableManager, optionally for a gender. Empty supplies one shared placeholder whose
 * id is -1.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipCrewPersonalityComponent : GameDataComponent
    {
        /// <summary>
        /// Null until Empty is first read; every later read returns the same instance.
        /// </summary>
        private static ShipCrewPersonalityComponent s_empty = null;

        public ShipCrewPersonalityComponent() : base()
        {
        }

        public int DisplayName { get; private set; }

        public StringTableType DisplayNameStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(DisplayNameStringTable, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(DisplayNameStringTable, DisplayName, gender);
        }

        public string Icon { get; private set; }

        /// <summary>
        /// False unless the JSON sets it.
        /// </summary>
        public bool DisqualifyAsSpeaker { get; private set; }

        public static ShipCrewPersonalityComponent Empty
        {
            get
            {
                if (ShipCrewPersonalityComponent.s_empty == null)
                {
                    ShipCrewPersonalityComponent.s_empty = new ShipCrewPersonalityComponent();
                    ShipCrewPersonalityComponent.s_empty.InitEmptyComponent();
                }
                return ShipCrewPersonalityComponent.s_empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // The placeholder gets id -1 instead of the int default 0; Icon and the flag keep
            // their defaults.
            this.DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the first EndObject. Names are compared case-sensitively, and a repeated
            // name overwrites the earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    if (str.Equals("DisplayName"))
                    {
                        // .Value throws InvalidOperationException on a JSON null.
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("Icon"))
                    {
                        this.Icon = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("DisqualifyAsSpeaker"))
                    {
                        // bool.Parse ignores case, so "true" and "True" both work. Any other text
                        // throws FormatException, and a JSON null throws ArgumentNullException.
                        this.DisqualifyAsSpeaker = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returning here leaves the reader on this object's closing token for the
                    // caller.
                    return;
                }
            }
        }
    }
}
