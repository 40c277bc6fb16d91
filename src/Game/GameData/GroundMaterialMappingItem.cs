/*
 * Pairs a ground material type with the FootstepMapColor color value, both read from one JSON
 * object.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GroundMaterialMappingItem : GameDataStructure
    {
        public GroundMaterialMappingItem()
            : base()
        {
        }

        public Game.GameData.GroundMaterialType GroundMaterialType { get; private set; }
        public OEIFormats.OEIColor FootstepMapColor { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Enum.Parse throws on a name that is not a GroundMaterialType member, which
                    // ends the parse with an exception.
                    if (propertyName.Equals("GroundMaterialType"))
                        GroundMaterialType = (Game.GameData.GroundMaterialType)Enum.Parse(typeof(Game.GameData.GroundMaterialType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("FootstepMapColor"))
                        FootstepMapColor = GameDataObject.ParseColor(jsonReader);
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns on this object's closing brace, so the caller resumes at the token
                    // after it.
                    return;
                }
            }
        }
    }
}
