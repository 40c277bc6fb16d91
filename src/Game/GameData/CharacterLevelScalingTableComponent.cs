/*
 * Holds one array of level scaling rules, read from JSON by Parse.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CharacterLevelScalingTableComponent : GameDataComponent
  {
    // Reload Empty's component data
    static CharacterLevelScalingTableComponent s_empty;
    /// <summary>
    /// This class overrides neither InitEmptyComponent nor UpdateReferences, so Empty runs the base
    /// initialization. Nothing here assigns ExpectedCharacterLevelAdjustments outside Parse, so
    /// without that JSON property it stays null.
    /// </summary>
    public static CharacterLevelScalingTableComponent Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new CharacterLevelScalingTableComponent();
          s_empty.InitEmptyComponent();
        }
        return s_empty;
      }
    }

    // Default party formula for expected level
    public LevelScalingRule[] ExpectedCharacterLevelAdjustments { get; set; }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          String readerValue = jsonReader.Value as String;
          if (readerValue.Equals("ExpectedCharacterLevelAdjustments"))
          {
            ExpectedCharacterLevelAdjustments = ParseArray<LevelScalingRule>(jsonReader);
          }
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
        {
          return;
        }
      }
    }
  }
}
