/*
 * Holds the ship-duel event type entries read from one JSON object. Parse fills EventTypeData from
 * the "EventTypeData" property. Empty hands out a single shared instance, built once and prepared
 * by InitEmptyComponent, for use where no data exists.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    public class ShipDuelEventSettingsComponent : GameDataComponent
    {
        private static ShipDuelEventSettingsComponent s_empty;
        public ShipDuelEventSettingsComponent() {}
        public static ShipDuelEventSettingsComponent Empty
        {
            get
            {
                // Built on first access only; every later read returns that same instance.
                if (s_empty == null)
                {
                    s_empty = new ShipDuelEventSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Gets or sets the event type data.
        /// </summary>
        /// <value>
        /// The event type data.
        /// </value>
        public ShipDuelEventData[] EventTypeData { get; set; }
        /// <summary>
        /// Parses the specified json reader.
        /// </summary>
        /// <param name="jsonReader">The json reader.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    // Name matching is case-sensitive, so any other spelling is skipped and
                    // EventTypeData keeps its prior value, which is null on a fresh instance.
                    if (propertyName.Equals("EventTypeData"))
                    {
                        EventTypeData = GameDataObject.ParseArray<ShipDuelEventData>(jsonReader);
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
