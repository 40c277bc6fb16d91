using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class VendorRatesComponent : GameDataComponent
    {
        // Constructor
        public VendorRatesComponent() : base()
        {
        }

        /// <summary>
        /// Gets an empty component of this type
        /// </summary>
        public static VendorRatesComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new VendorRatesComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        private static VendorRatesComponent s_empty;


        /// <summary>
        /// Percentage of value (1.0 = 100%) that a vendor will buy items from the player for. 50% is the default, 25% for "Inn Keeper".
        /// </summary>
        public float SellMultiplier { get; private set; }

        /// <summary>
        /// Percentage of value (1.0 = 100%) that a vendor will sell items to the player for. 100% is the default, 120% for "Inn Keeper".
        /// </summary>
        public float BuyMultiplier { get; private set; }

        /// <summary>
        /// Utilized when staying the night at an inn. A multiple of the cost of the item when bought from the vendor (1.0 = 100%). (Scrolls excluding Current Region and Current Location are tied to this action)
        /// </summary>
        public float InnMultiplier { get; private set; }

        /// <see cref="GameDataComponent.Parse"/> for details
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loop through the json tokens
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;
                    if (s.Equals("SellMultiplier"))
                    {
                        this.SellMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("BuyMultiplier"))
                    {
                        this.BuyMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("InnMultiplier"))
                    {
                        this.InnMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
