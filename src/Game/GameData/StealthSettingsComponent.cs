/*
 * Holds stealth and suspicion tuning values read from JSON. These are two integer suspicion rates,
 * a hearing movement ratio, a decay rate and delay, two multipliers tied to maximum suspicion, and
 * a minimum and maximum distance multiplier. Parse is the only code here that assigns them, and it
 * checks no ranges, so MinDistanceMultiplier may exceed MaxDistanceMultiplier if the data says so.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class StealthSettingsComponent : GameDataComponent
    {
        static StealthSettingsComponent s_empty;

        /// <summary>
        /// Created on first access and shared afterwards. This class adds no InitEmptyComponent of
        /// its own, so none of its code gives these values defaults other than 0.
        /// </summary>
        public static StealthSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StealthSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public StealthSettingsComponent()
        {
        }

        /// <summary>
        /// Read with ReadAsInt32, so the JSON value must convert to a 32-bit integer, and a null
        /// throws on .Value.
        /// </summary>
        public int HearingSuspicionRate { get; private set; }
        public int VisionSuspicionRate { get; private set; }
        /// <summary>
        /// The float settings are read as decimal and narrowed to float, so 0.3 in the JSON is
        /// stored as the nearest float.
        /// </summary>
        public float HearingMovementRatio { get; private set; }
        public float StealthDecayRate { get; private set; }
        public float StealthDecayDelay { get; private set; }
        public float MaxSuspicionStealthAccelerationMultiplier { get; private set; }
        public float MaxSuspicionStealthDecelerationMultiplier { get; private set; }
        public float MinDistanceMultiplier { get; private set; }
        public float MaxDistanceMultiplier { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Each property name selects at most one branch by exact, case-sensitive match, and
            // the value that follows is read into that property. The first EndObject the loop
            // reads ends the method.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("HearingSuspicionRate"))
                    {
                        HearingSuspicionRate = jsonReader.ReadAsInt32().Value;
                    }
                    else
                    if (propertyName.Equals("VisionSuspicionRate"))
                    {
                        VisionSuspicionRate = jsonReader.ReadAsInt32().Value;
                    }
                    else
                    if (propertyName.Equals("HearingMovementRatio"))
                    {
                        HearingMovementRatio = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("StealthDecayRate"))
                    {
                        StealthDecayRate = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("StealthDecayDelay"))
                    {
                        StealthDecayDelay = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("MaxSuspicionStealthAccelerationMultiplier"))
                    {
                        MaxSuspicionStealthAccelerationMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("MaxSuspicionStealthDecelerationMultiplier"))
                    {
                        MaxSuspicionStealthDecelerationMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("MinDistanceMultiplier"))
                    {
                        MinDistanceMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else
                    if (propertyName.Equals("MaxDistanceMultiplier"))
                    {
                        MaxDistanceMultiplier = (float)jsonReader.ReadAsDecimal().Value;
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
