/*
 * Wraps one companion reaction line as an integer id into the CompanionReactions string table,
 * with GetString overloads that look the text up, optionally for a gender.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CompanionReactionsDatabaseString : GameDataStructure
  {
    public int String { get; private set; }

    public StringTableType StringStringTable => StringTableType.CompanionReactions;

    public string GetString() => StringTableManager.GetText(StringTableType.CompanionReactions, this.String);

    public string GetString(Gender gender) => StringTableManager.GetText(StringTableType.CompanionReactions, this.String, gender);

    /// <summary>
    /// Empty instances store -1 rather than the default 0 for the id.
    /// </summary>
    protected override void InitEmptyComponent() => this.String = -1;

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          // A JSON null for String makes .Value throw.
          if ((jsonReader.Value as string).Equals("String"))
            this.String = jsonReader.ReadAsInt32().Value;
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
