/*
 * Pairs a relationship threshold enum value with a float value, both read from a JSON object.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CompanionRelationshipThreshold : GameDataStructure
  {
    public RelationshipThreshold Threshold { get; private set; }

    public float Value { get; private set; }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          // Enum.Parse is case-sensitive here and throws on a name not defined in
          // RelationshipThreshold.
          if (propertyName.Equals("Threshold"))
            this.Threshold = (RelationshipThreshold) Enum.Parse(typeof (RelationshipThreshold), jsonReader.ReadAsString());
          else if (propertyName.Equals("Value"))
            this.Value = (float) jsonReader.ReadAsDecimal().Value;
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
