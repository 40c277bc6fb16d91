/*
 * Holds three float detection settings read from JSON by Parse: a hearing radius, a vision angle
 * and a vision distance. There are no references to resolve, so a parsed instance is complete as
 * soon as Parse returns.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class StealthDetectionComponent : GameDataComponent
    {
        static StealthDetectionComponent s_empty;

        public static StealthDetectionComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StealthDetectionComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public StealthDetectionComponent()
        {
        }

        /// <summary>
        /// All three stay 0 unless the JSON supplies them, and no range or sign check is applied.
        /// </summary>
        public float HearingRadius { get; private set; }
        public float VisionAngle { get; private set; }
        public float VisionDistance { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("HearingRadius"))
                    {
                        // Each value is read as a nullable decimal, so a JSON null throws on
                        // .Value; the result is then narrowed to float.
                        HearingRadius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("VisionAngle"))
                    {
                        VisionAngle = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("VisionDistance"))
                    {
                        VisionDistance = (float)jsonReader.ReadAsDecimal().Value;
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
