/*
 * Describes a combat track choice: a static track string, a dynamic track referenced by GUID, and
 * a condition expression. Parse stores the GUID, and UpdateReferences later resolves it to a
 * DynamicCombatMusicGameData, falling back to Empty.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
  public class CombatMusicTrackItem : GameDataStructure
  {
    public string StaticTrack { get; private set; }

    public DynamicCombatMusicGameData DynamicTrack { get; private set; }

    public Guid DynamicTrackID { get; private set; }

    public ConditionalExpression TrackCondition { get; private set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // If the lookup returns null or another type, the early return is skipped and Empty is
      // stored, so DynamicTrack is not left null after this call.
      this.DynamicTrack = gameDataManager.GetGameDataObject(this.DynamicTrackID) as DynamicCombatMusicGameData;
      if (DynamicTrack != null)
        return;
      this.DynamicTrack = DynamicCombatMusicGameData.Empty;
    }

    /// <summary>
    /// Empty instances get the placeholder track, while StaticTrack and TrackCondition stay null.
    /// </summary>
    protected override void InitEmptyComponent() => this.DynamicTrack = DynamicCombatMusicGameData.Empty;

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          if (propertyName.Equals("StaticTrack"))
            this.StaticTrack = jsonReader.ReadAsString();
          else if (propertyName.Equals("DynamicTrackID"))
            this.DynamicTrackID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("TrackCondition"))
            this.TrackCondition = GameDataObject.ParseConditional(jsonReader);
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
