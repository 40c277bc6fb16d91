/*
 * Ties a companion, referenced by GUID, to an array of relationship threshold entries. Parse
 * stores the GUID and the parsed array. UpdateReferences resolves the companion and then forwards
 * the same provider to every threshold entry, so the nested entries are linked in the same pass.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CompanionThresholdInfo : GameDataStructure
  {
    public CompanionGameData Companion { get; private set; }

    public Guid CompanionID { get; private set; }

    public ThresholdInfo[] RelationshipThresholds { get; set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      this.Companion = gameDataManager.GetGameDataObject(this.CompanionID) as CompanionGameData;
      if (Companion == null)
        this.Companion = CompanionGameData.Empty;
      // JSON without RelationshipThresholds leaves the array null; replacing it with an empty
      // array lets the loop below and later callers iterate without a null check.
      if (this.RelationshipThresholds == null)
        this.RelationshipThresholds = new ThresholdInfo[0];
      // Each element must be non-null, since UpdateReferences is called on it directly.
      for (int index = 0; index < this.RelationshipThresholds.Length; ++index)
        this.RelationshipThresholds[index].UpdateReferences(gameDataManager);
    }

    protected override void InitEmptyComponent()
    {
      this.Companion = CompanionGameData.Empty;
      this.RelationshipThresholds = new ThresholdInfo[0];
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          if (propertyName.Equals("CompanionID"))
            this.CompanionID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("RelationshipThresholds"))
            this.RelationshipThresholds = GameDataObject.ParseArray<ThresholdInfo>(jsonReader);
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
