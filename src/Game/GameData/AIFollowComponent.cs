/*
 * Reads three float settings, ArrivalDistance, WalkDistanceSq and RunDistanceSq, from the
 * component's JSON object, stopping at its closing EndObject; Empty lazily supplies one shared
 * instance.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIFollowComponent : GameDataComponent
    {
        private static AIFollowComponent s_empty = null;

        public AIFollowComponent() {}

        public static AIFollowComponent Empty
        {
            get
            {
                // Built and initialised once, on the first read of Empty, then returned to every
                // caller.
                if (s_empty == null)
                {
                    s_empty = new AIFollowComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public float ArrivalDistance { get; private set; }
        public float WalkDistanceSq { get; private set; }
        public float RunDistanceSq { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Names compare case-sensitively; a property absent from the JSON keeps its
                    // previous value, 0 on a fresh instance.
                    if (propertyName.Equals("ArrivalDistance"))
                    {
                        // The number is read as a decimal and converted to float, so 1.5 becomes
                        // 1.5f; a JSON null makes .Value throw InvalidOperationException.
                        ArrivalDistance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("WalkDistanceSq"))
                    {
                        // Stored as given with no squaring here: a JSON 16 yields 16f.
                        WalkDistanceSq = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("RunDistanceSq"))
                    {
                        RunDistanceSq = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
