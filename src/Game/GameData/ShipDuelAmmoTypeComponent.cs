/*
 * Holds one ship duel ammo type: Gui string ids for its name and description, an icon, an
 * IsStandard flag, a UIOrder number and an array of damage type weights. Parse fills them from
 * JSON. The GetDisplayName and GetDescription overloads each turn their id into text through
 * StringTableManager, optionally for a gender. Empty supplies one shared placeholder with both ids
 * set to -1.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipDuelAmmoTypeComponent : GameDataComponent
    {
        /// <summary>
        /// Null until Empty is first read; every later read returns the same instance.
        /// </summary>
        private static ShipDuelAmmoTypeComponent s_empty = null;

        public ShipDuelAmmoTypeComponent() : base()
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

        public int Description { get; private set; }

        public StringTableType DescriptionStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }

        public string GetDescription()
        {
            return StringTableManager.GetText(DescriptionStringTable, Description);
        }

        public string GetDescription(Gender gender)
        {
            return StringTableManager.GetText(DescriptionStringTable, Description, gender);
        }

        public string Icon { get; private set; }

        /// <summary>
        /// False unless the JSON sets it.
        /// </summary>
        public bool IsStandard { get; private set; }

        /// <summary>
        /// 0 when the key is absent.
        /// </summary>
        public int UIOrder { get; private set; }

        /// <summary>
        /// Null when the DamageTypes key is absent. The Empty placeholder also leaves it null,
        /// since its init sets only the two ids.
        /// </summary>
        public ShipDuelDamageTypeWeight[] DamageTypes { get; set; }

        public static ShipDuelAmmoTypeComponent Empty
        {
            get
            {
                if (ShipDuelAmmoTypeComponent.s_empty == null)
                {
                    ShipDuelAmmoTypeComponent.s_empty = new ShipDuelAmmoTypeComponent();
                    ShipDuelAmmoTypeComponent.s_empty.InitEmptyComponent();
                }
                return ShipDuelAmmoTypeComponent.s_empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            this.DisplayName = -1;
            this.Description = -1;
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
                        // .Value throws InvalidOperationException on a JSON null, here and for the
                        // other integer reads.
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("Description"))
                    {
                        this.Description = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("Icon"))
                    {
                        this.Icon = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("IsStandard"))
                    {
                        // bool.Parse ignores case, so "true" and "True" both parse. Other text
                        // throws FormatException, and a JSON null throws ArgumentNullException.
                        this.IsStandard = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (str.Equals("UIOrder"))
                    {
                        this.UIOrder = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("DamageTypes"))
                    {
                        // The returned array replaces any earlier value.
                        this.DamageTypes = GameDataObject.ParseArray<ShipDuelDamageTypeWeight>(jsonReader);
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
