/*
 * Holds one crew trait: a Gui string id for its name, a Rank, integer and float tuning values
 * named for captain, surgeon, cannoneer, boatswain, cook and navigator roles, and two icon names.
 * Parse fills them from a JSON reader. The GetTraitName overloads turn the id into text through
 * StringTableManager, optionally for a gender. Empty supplies one shared placeholder. Nothing here
 * combines or applies the values; they are only stored.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipCrewTraitComponent : GameDataComponent
    {
        /// <summary>
        /// Null until Empty is first read; every later read returns the same instance.
        /// </summary>
        private static ShipCrewTraitComponent s_empty = null;

        public ShipCrewTraitComponent() : base()
        {
        }

        /// <summary>
        /// String id into the Gui table; -1 on the Empty placeholder.
        /// </summary>
        public int TraitName { get; private set; }

        public StringTableType TraitNameStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }

        public string GetTraitName()
        {
            return StringTableManager.GetText(TraitNameStringTable, TraitName);
        }

        public string GetTraitName(Gender gender)
        {
            return StringTableManager.GetText(TraitNameStringTable, TraitName, gender);
        }

        public int Rank { get; private set; }

        /// <summary>
        /// Every numeric field below stays 0 when its key is absent; for the multipliers that means
        /// 0, not 1.
        /// </summary>
        public float CrewAttributeMultiplier { get; private set; }

        public int CaptainAdvantageBonus { get; private set; }

        public int CaptainActions { get; private set; }

        public float SurgeonHealAmount { get; private set; }

        public float SurgeonRecoveryRateMultiplier { get; private set; }

        public float CannoneerEventChance { get; private set; }

        public float BoatswainEventRateMultiplier { get; private set; }

        public float CookFoodConsumedMultiplier { get; private set; }

        public float NavigatorTravelSpeedMult { get; private set; }

        public string Icon { get; private set; }

        public string CaptainIcon { get; private set; }

        public static ShipCrewTraitComponent Empty
        {
            get
            {
                if (ShipCrewTraitComponent.s_empty == null)
                {
                    ShipCrewTraitComponent.s_empty = new ShipCrewTraitComponent();
                    ShipCrewTraitComponent.s_empty.InitEmptyComponent();
                }
                return ShipCrewTraitComponent.s_empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // Only the name id differs from defaults on the placeholder; every number stays 0 and
            // both icons stay null.
            this.TraitName = -1;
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
                    if (str.Equals("TraitName"))
                    {
                        // Integer reads throw InvalidOperationException on a JSON null, because
                        // .Value is taken from an empty int?.
                        this.TraitName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("Rank"))
                    {
                        this.Rank = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("CrewAttributeMultiplier"))
                    {
                        // Each float field is read as decimal and then cast, rounding to the
                        // nearest float; for example, 1.1 is stored as about 1.10000002. A JSON
                        // null throws on .Value.
                        this.CrewAttributeMultiplier = (float) jsonReader.ReadAsDecimal().Value;
                    }
                    else if (str.Equals("CaptainAdvantageBonus"))
                    {
                        this.CaptainAdvantageBonus = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("CaptainActions"))
                    {
                        this.CaptainActions = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("SurgeonHealAmount"))
                    {
                        this.SurgeonHealAmount = (float) jsonReader.ReadAsDecimal().Value;
                    }
                    else if (str.Equals("SurgeonRecoveryRateMultiplier"))
                    {
                        this.SurgeonRecoveryRateMultiplier = (float) jsonReader.ReadAsDecimal().Value;
                    }
                    else if (str.Equals("CannoneerEventChance"))
                    {
                        this.CannoneerEventChance = (float) jsonReader.ReadAsDecimal().Value;
                    }
                    else if (str.Equals("BoatswainEventRateMultiplier"))
                    {
                        this.BoatswainEventRateMultiplier = (float) jsonReader.ReadAsDecimal().Value;
                    }
                    else if (str.Equals("CookFoodConsumedMultiplier"))
                    {
                        this.CookFoodConsumedMultiplier = (float) jsonReader.ReadAsDecimal().Value;
                    }
                    else if (str.Equals("NavigatorTravelSpeedMult"))
                    {
                        this.NavigatorTravelSpeedMult = (float) jsonReader.ReadAsDecimal().Value;
                    }
                    else if (str.Equals("Icon"))
                    {
                        // Icon and CaptainIcon are kept as plain strings and stay null when
                        // absent.
                        this.Icon = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("CaptainIcon"))
                    {
                        this.CaptainIcon = jsonReader.ReadAsString();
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
