namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    public class ShipDuelImageComponent : GameDataComponent
    {
        private static ShipDuelImageComponent s_empty;
        public ShipDuelImageComponent() {}
        public static ShipDuelImageComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipDuelImageComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Gets or sets the Damage Images
        /// </summary>
        public ShipDuelDamageImage[] Images { get; set; }

        /// <summary>
        /// Gets or sets the ship type.
        /// </summary>
        /// <value>
        /// The type of the ship.
        /// </value>
        public ShipType ShipType { get; private set; }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <value>
        /// The distance.
        /// </value>
        public ShipDistance Distances { get; private set; }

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

                    if (propertyName.Equals("Images"))
                    {
                        Images = GameDataObject.ParseArray<ShipDuelDamageImage>(jsonReader);
                    }
                    else if (propertyName.Equals("ShipType"))
                    {
                        ShipType = (ShipType)System.Enum.Parse (typeof(ShipType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Distances"))
                    {
                        Distances = (ShipDistance)System.Enum.Parse (typeof(ShipDistance), jsonReader.ReadAsString());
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
