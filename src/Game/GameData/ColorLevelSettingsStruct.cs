/*
 * Reads one float transition time from a JSON object, ignoring other property names, and stops at
 * the object's closing token.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
  public class ColorLevelSettingsStruct : GameDataStructure
  {
    public float TransitionTime { get; private set; }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          // ReadAsDecimal yields a nullable decimal; .Value throws if the JSON value is null.
          if (propertyName.Equals("TransitionTime"))
            this.TransitionTime = (float) jsonReader.ReadAsDecimal().Value;
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
