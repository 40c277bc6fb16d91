/*
 * Holds economy settings read from JSON: an adventurer cap, integer and float cost multipliers,
 * pet melding costs and a reference to default vendor rates. Parse stores only the rates' Guid in
 * DefaultRatesID. UpdateReferences must run afterwards to resolve that Guid into DefaultRates
 * through the game data provider, falling back to VendorRatesGameData.Empty. As a result,
 * DefaultRates is non-null after either UpdateReferences or InitEmptyComponent. The Empty property
 * returns one shared instance prepared by InitEmptyComponent.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class EconomyComponent : GameDataComponent
    {
        private static EconomyComponent s_empty;

        public EconomyComponent()
        : base()
        {

        }

        #region properties

        /// <summary>
        /// Gets the empty.
        /// </summary>
        public static EconomyComponent Empty
        {
            // The instance is built once, on first access, and shared by every later caller.
            get
            {
                if (s_empty == null)
                {
                    s_empty = new EconomyComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public int MaxAdventurers { get; private set; }
        public VendorRatesGameData DefaultRates { get; private set; }
        /// <summary>
        /// Stays Guid.Empty when the JSON has no DefaultRatesID, and UpdateReferences still passes
        /// it to the provider lookup.
        /// </summary>
        public Guid DefaultRatesID { get; private set; }

        public int ItemModCostMultiplier { get; private set; }
        public int AdventurerCostMultiplier { get; private set; }
        public int RespecCostMultiplier { get; private set; }

        public float TwoHandedCostMultiplier { get; private set; }

        public float BlessingCostMultiplier { get; private set; }

        public int PetMeldingNoBonusCost { get; private set; }
        public int PetMeldingWithBonusCost { get; private set; }

        #endregion // properties

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast yields null both when no object has this ID and when the object found is
            // not a VendorRatesGameData; either case falls back to Empty.
            DefaultRates = gameDataManager.GetGameDataObject(DefaultRatesID) as VendorRatesGameData;
            if (DefaultRates == null)
            {
                DefaultRates = VendorRatesGameData.Empty;
            }
        }

        #region Init Empty Component
        /// <summary>
        /// Only DefaultRates needs a value here; the numeric properties keep their zero defaults.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            DefaultRates = VendorRatesGameData.Empty;
        }
        #endregion // Init Empty Component

        #region Serialization and Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string val = jsonReader.Value as string;
                    if (val.Equals("MaxAdventurers"))
                    {
                        // ReadAsInt32 moves to the value token, and .Value throws
                        // InvalidOperationException when the JSON value is null; the other integer
                        // fields below behave the same way.
                        MaxAdventurers = jsonReader.ReadAsInt32().Value;
                    }
                    else if(val.Equals("DefaultRatesID"))
                    {
                        // new Guid throws if the string is null or not in a Guid format.
                        DefaultRatesID = new Guid(jsonReader.ReadAsString());
                    }
                    else if(val.Equals("ItemModCostMultiplier"))
                    {
                        ItemModCostMultiplier = jsonReader.ReadAsInt32().Value;
                    }
                    else if(val.Equals("AdventurerCostMultiplier"))
                    {
                        AdventurerCostMultiplier = jsonReader.ReadAsInt32().Value;
                    }
                    else if(val.Equals("RespecCostMultiplier"))
                    {
                        RespecCostMultiplier = jsonReader.ReadAsInt32().Value;
                    }
                    else if(val.Equals("TwoHandedCostMultiplier"))
                    {
                        // The cast from decimal to float may round: 1.5 stays 1.5, but 0.1 becomes
                        // the nearest float.
                        TwoHandedCostMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if(val.Equals("BlessingCostMultiplier"))
                    {
                        BlessingCostMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if(val.Equals("PetMeldingNoBonusCost"))
                    {
                        PetMeldingNoBonusCost = jsonReader.ReadAsInt32().Value;
                    }
                    else if(val.Equals("PetMeldingWithBonusCost"))
                    {
                        PetMeldingWithBonusCost = jsonReader.ReadAsInt32().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Ends at this object's closing brace, so the caller resumes after it.
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
        #endregion // Serialization and Parsing
    }
}
