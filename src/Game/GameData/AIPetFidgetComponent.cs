/*
 * Reads an AnimationType enum name and an integer Variation from the component's JSON object until
 * EndObject; Empty lazily supplies one shared instance.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIPetFidgetComponent : GameDataComponent
    {
        private static AIPetFidgetComponent s_empty = null;

        public AIPetFidgetComponent() {}

        public static AIPetFidgetComponent Empty
        {
            get
            {
                // Built once on first access; AnimationType and Variation are not assigned
                // anywhere in this class except Parse.
                if (s_empty == null)
                {
                    s_empty = new AIPetFidgetComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public AnimationType AnimationType { get; private set; }
        public int Variation { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Names are matched case-sensitively; fields missing from the JSON stay at 0
                    // on a fresh instance.
                    if (propertyName.Equals("AnimationType"))
                    {
                        // Enum.Parse throws ArgumentException when the string, compared
                        // case-sensitively, names no AnimationType member.
                        AnimationType = (AnimationType)Enum.Parse(typeof(AnimationType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Variation"))
                    {
                        // ReadAsInt32 returns a nullable int, so a JSON null makes .Value throw
                        // InvalidOperationException.
                        Variation = jsonReader.ReadAsInt32().Value;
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
