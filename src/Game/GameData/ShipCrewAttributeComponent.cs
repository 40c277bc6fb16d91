/*
 * Holds one crew attribute record from game data. Parse fills Type and the string id DisplayName
 * from a JSON reader. The GetDisplayName overloads hand that id, the Gui table and optionally a
 * gender to StringTableManager to get text. Empty lazily builds one shared placeholder whose id is
 * -1.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipCrewAttributeComponent : GameDataComponent
    {
        /// <summary>
        /// Stays null until the first read of Empty creates the placeholder; later reads return
        /// that same instance.
        /// </summary>
        private static ShipCrewAttributeComponent s_empty = null;

        public ShipCrewAttributeComponent() : base()
        {
        }

        public ShipCrewAttribute Type { get; private set; }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(DisplayNameStringTable, DisplayName, gender);
        }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(DisplayNameStringTable, DisplayName);
        }

        public int DisplayName { get; private set; }

        public StringTableType DisplayNameStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }

        public static ShipCrewAttributeComponent Empty
        {
            get
            {
                if (ShipCrewAttributeComponent.s_empty == null)
                {
                    ShipCrewAttributeComponent.s_empty = new ShipCrewAttributeComponent();
                    ShipCrewAttributeComponent.s_empty.InitEmptyComponent();
                }
                return ShipCrewAttributeComponent.s_empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // The placeholder gets id -1 instead of the int default 0.
            this.DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads tokens until the first EndObject. Names are matched case-sensitively, and a
            // repeated name overwrites the earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    if (str.Equals("Type"))
                    {
                        // Enum.Parse throws ArgumentException for a name that is not a
                        // ShipCrewAttribute member, and ArgumentNullException for a JSON null.
                        this.Type = (ShipCrewAttribute) Enum.Parse(typeof(ShipCrewAttribute), jsonReader.ReadAsString());
                    }
                    else if (str.Equals("DisplayName"))
                    {
                        // A JSON null gives a null int?, and .Value then throws
                        // InvalidOperationException.
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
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
