/*
 * Lists the starting phrases of a chant. Parse stores their IDs from JSON, and UpdateReferences
 * resolves each one to a PhraseGameData through the provider.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
  public class ChantComponent : GameDataComponent
  {
    // The form's starting phrases
    public List<PhraseGameData> StartingPhrases { get; private set; }
    public List<Guid> StartingPhrasesIDs { get; private set; }

    // Reload Empty's component data
    static ChantComponent s_empty;
    public static ChantComponent Empty
    {
      get
      {
        if(s_empty == null)
        {
          s_empty = new ChantComponent();
          s_empty.InitEmptyComponent();
        }
        return s_empty;
      }
    }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // Rebuilt on each call with one entry per ID, in the same order. A Guid.Empty or unresolved
      // ID becomes PhraseGameData.Empty, so IDs [P, Guid.Empty] give [phrase P, Empty]. A null ID
      // list leaves it empty.
      StartingPhrases = new List<PhraseGameData>();
      if (StartingPhrasesIDs != null)
      {
        for (int i = 0; i < StartingPhrasesIDs.Count; ++i)
        {
          if (StartingPhrasesIDs[i] != Guid.Empty)
          {
            PhraseGameData temp = gameDataManager.GetGameDataObject(StartingPhrasesIDs[i]) as PhraseGameData;
            if (temp != null)
            {
              StartingPhrases.Add(temp);
            }
            else
            {
              StartingPhrases.Add(PhraseGameData.Empty);
            }
          }
          else
          {
            StartingPhrases.Add(PhraseGameData.Empty);
          }
        }
      }
    }

    protected override void InitEmptyComponent()
    {
      // Empty only gets a non-null list here; its ID list stays null.
      StartingPhrases = new List<PhraseGameData>();
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if(jsonReader.TokenType == JsonToken.PropertyName)
        {
          String readerValue = jsonReader.Value as String;
          if(readerValue.Equals("StartingPhrasesIDs"))
          {
            StartingPhrasesIDs = ParseGuidArray(jsonReader);
          }
        }
        else if(jsonReader.TokenType == JsonToken.EndObject)
        {
          return;
        }
      }
    }
  }
}
