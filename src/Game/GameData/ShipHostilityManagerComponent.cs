/*
 * Holds faction hostility sets and captain overrides for ships, read from one JSON object. Parse
 * must run before UpdateReferences. Parse fills the two arrays, then UpdateReferences swaps any
 * missing array for a zero-length one and asks each entry to resolve its own references through
 * the provider. The shared Empty instance starts with both arrays empty, so code reading either
 * array can use Length without a null check.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    public class ShipHostilityManagerComponent : GameDataComponent
    {
        private static ShipHostilityManagerComponent s_empty;
        public ShipHostilityManagerComponent() {}
        public static ShipHostilityManagerComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipHostilityManagerComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Gets or sets the faction hostility set.
        /// </summary>
        /// <value>
        /// The faction hostility sets.
        /// </value>
        public ShipHostilityFactionSet[] FactionHostilitySets { get; set; }
        /// <summary>
        /// Gets or sets the captain overrides.
        /// </summary>
        /// <value>
        /// The captain overrides.
        /// </value>
        public ShipHostilityCaptainOverride[] CaptainOverrides { get; set; }
        /// <summary>
        /// Updates the references.
        /// </summary>
        /// <param name="gameDataManager">The game data manager.</param>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A JSON object without this property leaves the array null. Swapping in a zero-length
            // array makes the loop below run zero times instead of failing.
            if (FactionHostilitySets == null)
            {
                FactionHostilitySets = new ShipHostilityFactionSet[0];
            }
            for (int i = 0; i < FactionHostilitySets.Length; i++)
            {
                // Each entry resolves its own references; this component only walks the array in
                // order.
                FactionHostilitySets[i].UpdateReferences(gameDataManager);
            }
            if (CaptainOverrides == null)
            {
                CaptainOverrides = new ShipHostilityCaptainOverride[0];
            }
            for (int i = 0; i < CaptainOverrides.Length; i++)
            {
                CaptainOverrides[i].UpdateReferences(gameDataManager);
            }
        }
        /// <summary>
        /// Used when building Empty: zero-length arrays rather than null, the same state
        /// UpdateReferences leaves after its null checks.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            FactionHostilitySets = new ShipHostilityFactionSet[0];
            CaptainOverrides = new ShipHostilityCaptainOverride[0];
        }
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("FactionHostilitySets"))
                    {
                        FactionHostilitySets = GameDataObject.ParseArray<ShipHostilityFactionSet>(jsonReader);
                    }
                    else if (propertyName.Equals("CaptainOverrides"))
                    {
                        CaptainOverrides = GameDataObject.ParseArray<ShipHostilityCaptainOverride>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // An EndObject token here ends the component, so reading stops with the reader
                    // left on that token.
                    break;
                }
            }
        }
    }
}
