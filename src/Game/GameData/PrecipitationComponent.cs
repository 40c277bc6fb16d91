/*
 * Describes a precipitation setting read from JSON: its kind, a named strength category and a
 * numeric strength. There are no references to resolve, so Parse alone fills it. Empty is one
 * shared instance created on first access.
 */
using Onyx;
using System;

namespace Game.GameData
{
    public class PrecipitationComponent : GameDataComponent
    {
        /// <summary>
        /// Backing field for Empty, set once on first access.
        /// </summary>
        static PrecipitationComponent s_empty;
        public PrecipitationComponent()
        {
        }
        public static PrecipitationComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new PrecipitationComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public PrecipitationType PrecipitationType { get; private set; }
        public WeatherStrengthType PrecipitationStrengthType { get; private set; }
        public float PrecipitationStrength { get; private set; }
        /// <summary>
        /// Both enum values arrive as strings. This overload of Enum.Parse is case-sensitive, and
        /// it throws on null or on a name the enum lacks. The strength is read as a nullable
        /// decimal and narrowed to float, so a null strength throws at the cast.
        /// </summary>
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("PrecipitationType", StringComparison.Ordinal))
                        this.PrecipitationType = (PrecipitationType)Enum.Parse(typeof(PrecipitationType), jsonReader.ReadAsString());
                    else if (name.Equals("PrecipitationStrengthType", StringComparison.Ordinal))
                        PrecipitationStrengthType = (WeatherStrengthType)Enum.Parse(typeof(WeatherStrengthType), jsonReader.ReadAsString());
                    else if (name.Equals("PrecipitationStrength", StringComparison.Ordinal))
                        PrecipitationStrength = (float)jsonReader.ReadAsDecimal();
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
            }
        }
    }
}
