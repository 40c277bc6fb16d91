/*
 * Bundles the four parts of a custom AI action: an ability, an ability package, a targeting filter
 * and a targeting preference, each stored as a GUID by Parse. UpdateReferences resolves all four
 * through the provider and substitutes each type's Empty object when a lookup fails.
 * InitEmptyComponent sets the same placeholders, so every reference is non-null on an empty
 * instance.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CustomAIActionSet : GameDataStructure
  {
    public GenericAbilityGameData Ability { get; private set; }

    public Guid AbilityID { get; private set; }

    public CustomAIAbilityPackageGameData AbilityPackage { get; private set; }

    public Guid AbilityPackageID { get; private set; }

    public CustomAITargetingFilterGameData TargetingFilter { get; private set; }

    public Guid TargetingFilterID { get; private set; }

    public AITargetingPreferenceGameData TargetingPreference { get; private set; }

    public Guid TargetingPreferenceID { get; private set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // The four lookups are independent. Each uses an as cast, so a GUID that points to an object
      // of another type is treated like a missing one.
      this.Ability = gameDataManager.GetGameDataObject(this.AbilityID) as GenericAbilityGameData;
      if (Ability == null)
        this.Ability = GenericAbilityGameData.Empty;
      this.AbilityPackage = gameDataManager.GetGameDataObject(this.AbilityPackageID) as CustomAIAbilityPackageGameData;
      if (AbilityPackage == null)
        this.AbilityPackage = CustomAIAbilityPackageGameData.Empty;
      this.TargetingFilter = gameDataManager.GetGameDataObject(this.TargetingFilterID) as CustomAITargetingFilterGameData;
      if (TargetingFilter == null)
        this.TargetingFilter = CustomAITargetingFilterGameData.Empty;
      this.TargetingPreference = gameDataManager.GetGameDataObject(this.TargetingPreferenceID) as AITargetingPreferenceGameData;
      // The last lookup uses an early return instead of an if body, but the effect matches the
      // three above.
      if (TargetingPreference != null)
        return;
      this.TargetingPreference = AITargetingPreferenceGameData.Empty;
    }

    protected override void InitEmptyComponent()
    {
      this.Ability = GenericAbilityGameData.Empty;
      this.AbilityPackage = CustomAIAbilityPackageGameData.Empty;
      this.TargetingFilter = CustomAITargetingFilterGameData.Empty;
      this.TargetingPreference = AITargetingPreferenceGameData.Empty;
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          // Each id is read as a string and converted with new Guid, which throws on malformed
          // text; an id absent from the JSON stays Guid.Empty.
          if (propertyName.Equals("AbilityID"))
            this.AbilityID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("AbilityPackageID"))
            this.AbilityPackageID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("TargetingFilterID"))
            this.TargetingFilterID = new Guid(jsonReader.ReadAsString());
          else if (propertyName.Equals("TargetingPreferenceID"))
            this.TargetingPreferenceID = new Guid(jsonReader.ReadAsString());
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
