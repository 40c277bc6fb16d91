namespace Game.GameData
{
    using Onyx;
    using System;
    using Newtonsoft.Json;
    public class ShipItemComponent : GameDataComponent
    {
        private static ShipItemComponent s_empty;
        public ShipItemComponent() { }
        public static ShipItemComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipItemComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Gets the ship type.
        /// </summary>
        /// <value>
        /// The type of the ship.
        /// </value>
        public ShipGameData Ship { get; private set; }
        /// <summary>
        /// Gets the ship type ID.
        /// </summary>
        /// <value>
        /// The ship type ID.
        /// </value>
        public Guid ShipID { get; private set; }
        /// <summary>
        /// Updates the references.
        /// </summary>
        /// <param name="gameDataManager">The game data manager.</param>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Ship = gameDataManager.GetGameDataObject(ShipID) as ShipGameData;
            if (Ship == null)
            {
                Ship = ShipGameData.Empty;
            }
        }
        /// <summary>
        /// Inits the empty component.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            Ship = ShipGameData.Empty;
        }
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

                    if (propertyName.Equals("ShipID"))
                    {
                        ShipID = new Guid(jsonReader.ReadAsString());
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
