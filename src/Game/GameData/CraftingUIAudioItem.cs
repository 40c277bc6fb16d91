/*
 * Maps a crafting UI audio event type, parsed from its enum name, to an audio event string, both
 * read from one JSON object.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CraftingUIAudioItem : GameDataStructure
  {
    public CraftingUIAudioEventType EventType { get; private set; }

    public string AudioEvent { get; private set; }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          // Enum.Parse throws on a name missing from CraftingUIAudioEventType; the match is
          // case-sensitive.
          if (propertyName.Equals("EventType"))
            this.EventType = (CraftingUIAudioEventType) Enum.Parse(typeof (CraftingUIAudioEventType), jsonReader.ReadAsString());
          else if (propertyName.Equals("AudioEvent"))
            this.AudioEvent = jsonReader.ReadAsString();
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
