/*
 * Describes a companion's reaction to a topic: a change strength referenced by GUID, an axis, and
 * an array of reaction line entries. UpdateReferences resolves only the change strength; the Lines
 * entries hold string ids and are not passed the provider.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CompanionTopicReaction : GameDataStructure
  {
    public ChangeStrengthGameData ChangeStrength { get; private set; }

    public Guid ChangeStrengthID { get; private set; }

    public Axis Axis { get; private set; }

    public CompanionReactionsDatabaseString[] Lines { get; set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      this.ChangeStrength = gameDataManager.GetGameDataObject(this.ChangeStrengthID) as ChangeStrengthGameData;
      // On a failed lookup the early return is skipped and Empty is stored, so ChangeStrength is
      // non-null after this call.
      if (ChangeStrength != null)
        return;
      this.ChangeStrength = ChangeStrengthGameData.Empty;
    }

    /// <summary>
    /// Lines is not initialised here, so it stays null unless the JSON supplies it.
    /// </summary>
    protected override void InitEmptyComponent() => this.ChangeStrength = ChangeStrengthGameData.Empty;

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          if (propertyName.Equals("ChangeStrengthID"))
            this.ChangeStrengthID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("Axis"))
            this.Axis = (Axis) Enum.Parse(typeof (Axis), jsonReader.ReadAsString());
          else if (propertyName.Equals("Lines"))
            this.Lines = GameDataObject.ParseArray<CompanionReactionsDatabaseString>(jsonReader);
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
