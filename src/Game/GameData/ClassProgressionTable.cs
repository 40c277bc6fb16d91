/*
 * Links a character class to a class progression table through two GUIDs. Parse only stores the
 * GUID strings, so UpdateReferences must run afterwards to turn them into objects.
 * InitEmptyComponent gives both references Empty placeholders so they are not left null.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class ClassProgressionTable : GameDataStructure
  {
    public CharacterClassGameData CharacterClass { get; private set; }

    public Guid CharacterClassID { get; private set; }

    public ClassProgressionTableGameData Table { get; private set; }

    public Guid TableID { get; private set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // A missing id, or an object of another type, makes the as cast yield null, which is then
      // replaced by Empty, so callers can read both properties without null checks.
      this.CharacterClass = gameDataManager.GetGameDataObject(this.CharacterClassID) as CharacterClassGameData;
      if (CharacterClass == null)
        this.CharacterClass = CharacterClassGameData.Empty;
      this.Table = gameDataManager.GetGameDataObject(this.TableID) as ClassProgressionTableGameData;
      if (Table == null)
        this.Table = ClassProgressionTableGameData.Empty;
    }

    protected override void InitEmptyComponent()
    {
      this.CharacterClass = CharacterClassGameData.Empty;
      this.Table = ClassProgressionTableGameData.Empty;
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          // new Guid throws on a string that is not a valid GUID; an id absent from the JSON stays
          // Guid.Empty.
          if (propertyName.Equals("CharacterClassID"))
            this.CharacterClassID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("TableID"))
            this.TableID = new Guid(jsonReader.ReadAsString());
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
