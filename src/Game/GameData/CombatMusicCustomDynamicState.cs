/*
 * Describes a custom combat music state read from JSON: a state id, an RTPC value set and three
 * transition descriptions. Each nested structure is created fresh and handed to the static
 * GameDataStructure.Parse while the reader sits just after its property name. No references are
 * resolved here, so the nested values stay as parsed.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CombatMusicCustomDynamicState : GameDataStructure
  {
    public string StateID { get; private set; }

    public RTPCValueSet RTPCValueSet { get; set; }

    public DynamicMusicTransition FromTransition { get; set; }

    public DynamicMusicTransition ToTransition { get; set; }

    public CustomMusicTransitions FromTransitionsCustom { get; set; }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          if (propertyName.Equals("StateID"))
            this.StateID = jsonReader.ReadAsString();
          else if (propertyName.Equals("RTPCValueSet"))
          {
            // A new instance per occurrence means a repeated property replaces the earlier value
            // rather than merging into it.
            this.RTPCValueSet = new RTPCValueSet();
            GameDataStructure.Parse(jsonReader, RTPCValueSet);
          }
          else if (propertyName.Equals("FromTransition"))
          {
            this.FromTransition = new DynamicMusicTransition();
            GameDataStructure.Parse(jsonReader, FromTransition);
          }
          else if (propertyName.Equals("ToTransition"))
          {
            this.ToTransition = new DynamicMusicTransition();
            GameDataStructure.Parse(jsonReader, ToTransition);
          }
          else if (propertyName.Equals("FromTransitionsCustom"))
          {
            this.FromTransitionsCustom = new CustomMusicTransitions();
            GameDataStructure.Parse(jsonReader, FromTransitionsCustom);
          }
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
