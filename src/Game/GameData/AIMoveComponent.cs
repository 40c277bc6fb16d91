/*
 * Reads a MovementType enum and two flags, RequiresLOS and ShowDestinationCircle, from the
 * component's JSON object until its EndObject; Empty lazily supplies one shared instance.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIMoveComponent : GameDataComponent
    {
        private static AIMoveComponent s_empty = null;

        public AIMoveComponent() {}

        public static AIMoveComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIMoveComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public MovementType MovementType { get; private set; }
        public bool RequiresLOS { get; private set; }
        public bool ShowDestinationCircle { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Matching is case-sensitive; a property not present keeps its default on a
                    // fresh instance: 0 for the enum and false for the flags.
                    if (propertyName.Equals("MovementType"))
                    {
                        // Enum.Parse is case-sensitive here and throws ArgumentException for a
                        // name MovementType does not define.
                        MovementType = (MovementType)Enum.Parse(typeof(MovementType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("RequiresLOS"))
                    {
                        // Boolean.Parse accepts "true" or "false" in any letter case, with
                        // surrounding spaces, and throws FormatException for other text and
                        // ArgumentNullException for a JSON null.
                        RequiresLOS = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ShowDestinationCircle"))
                    {
                        ShowDestinationCircle = Boolean.Parse(jsonReader.ReadAsString());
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
