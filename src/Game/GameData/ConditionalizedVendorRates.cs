/*
 * Pairs a vendor rates object, referenced by GUID, with a conditional expression. Parse records
 * the GUID and the condition, and UpdateReferences then swaps the GUID for the resolved
 * VendorRatesGameData.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
  public class ConditionalizedVendorRates : GameDataStructure
  {
    public VendorRatesGameData Rates { get; private set; }

    public Guid RatesID { get; private set; }

    public ConditionalExpression Condition { get; private set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      this.Rates = gameDataManager.GetGameDataObject(this.RatesID) as VendorRatesGameData;
      // A null result from the as cast, for a missing id or an object of another type, falls
      // through to the Empty placeholder.
      if (Rates != null)
        return;
      this.Rates = VendorRatesGameData.Empty;
    }

    /// <summary>
    /// Empty instances start with the placeholder rates and a null Condition.
    /// </summary>
    protected override void InitEmptyComponent() => this.Rates = VendorRatesGameData.Empty;

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          if (propertyName.Equals("RatesID"))
            this.RatesID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("Condition"))
            this.Condition = GameDataObject.ParseConditional(jsonReader);
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
