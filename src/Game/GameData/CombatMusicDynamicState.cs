/*
 * Reads a combat music state that holds only an RTPC value set; the property stays null unless the
 * JSON contains RTPCValueSet.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
  public class CombatMusicDynamicState : GameDataStructure
  {
    public RTPCValueSet RTPCValueSet { get; set; }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          // The property name is compared ordinally and case-sensitively.
          if ((jsonReader.Value as string).Equals("RTPCValueSet"))
          {
            this.RTPCValueSet = new RTPCValueSet();
            GameDataStructure.Parse(jsonReader, RTPCValueSet);
          }
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
