namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    public class ShipSupplyItemComponent : GameDataComponent
    {
        private static ShipSupplyItemComponent s_empty;
        public ShipSupplyItemComponent() { }
        public static ShipSupplyItemComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipSupplyItemComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Gets the type of the supply.
        /// </summary>
        /// <value>
        /// The type of the supply.
        /// </value>
        public ShipSupplyType SupplyType { get; private set; }
        /// <summary>
        /// Gets the value of the supply.
        /// </summary>
        /// <value>
        /// The value of the supply.
        /// </value>
        public int SupplyValue { get; private set; }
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

                    if (propertyName.Equals("SupplyType"))
                    {
                        SupplyType = (ShipSupplyType)Enum.Parse(typeof(ShipSupplyType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SupplyValue"))
                    {
                        SupplyValue = jsonReader.ReadAsInt32().Value;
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
