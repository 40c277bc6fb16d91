/*
 * Holds character creation settings: two multiclass level thresholds, the default equipment set,
 * the loadouts, and the male and female starting appearances. Parse reads them from the JSON
 * object. UpdateReferences then resolves the equipment set ID through the provider and passes the
 * provider on to every loadout, so each loadout can resolve its own references.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
  public class CharacterCreationSettingsComponent : GameDataComponent
  {
    // Reload Empty's component data
    static CharacterCreationSettingsComponent s_empty;
    public static CharacterCreationSettingsComponent Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new CharacterCreationSettingsComponent();
          s_empty.InitEmptyComponent();
        }
        return s_empty;
      }
    }

    // Level threshold for multiclassing attributes that give silver stars
    public int MulticlassAttributeSilverStarThreshold { get; private set; }

    // Level threshold for multiclassing attributes that give gold stars
    public int MulticlassAttributeGoldStarThreshold { get; private set; }

    // Default equipment set for a new character 
    public EquipmentSetData DefaultEquipmentSet { get; private set; }
    public Guid DefaultEquipmentSetID { get; private set; }

    // List of loadout items
    public CharacterCreationLoadout[] Loadouts { get; set; }

    // Appearances available for a new character to start creation with
    public CharacterCreationAppearanceStructure[] MaleAppearances { get; set; }
    /// <summary>
    /// Neither UpdateReferences nor InitEmptyComponent touches the appearance arrays, so they stay
    /// null, on Empty too, unless the JSON supplies them.
    /// </summary>
    public CharacterCreationAppearanceStructure[] FemaleAppearances { get; set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // Falls back to EquipmentSetData.Empty when the ID is unknown or names an object of another
      // type.
      DefaultEquipmentSet = gameDataManager.GetGameDataObject(DefaultEquipmentSetID) as EquipmentSetData;
      if (DefaultEquipmentSet == null)
      {
        DefaultEquipmentSet = EquipmentSetData.Empty;
      }

      // A missing Loadouts property leaves this null. Replacing it with an empty array lets the
      // loop below, and any later reader, treat no loadouts as zero items.
      if (Loadouts == null)
      {
        Loadouts = new CharacterCreationLoadout[0];
      }

      for (int i = 0; i < Loadouts.Length; ++i)
      {
        Loadouts[i].UpdateReferences(gameDataManager);
      }
    }

    protected override void InitEmptyComponent()
    {
      DefaultEquipmentSet = EquipmentSetData.Empty;
      Loadouts = new CharacterCreationLoadout[0];
    }

    /// <summary>
    /// Returns at the first EndObject token this loop sees. Properties absent from the JSON keep
    /// their defaults, such as 0 for both thresholds.
    /// </summary>
    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          String readerValue = jsonReader.Value as String;
          if (readerValue.Equals("MulticlassAttributeSilverStarThreshold"))
          {
            MulticlassAttributeSilverStarThreshold = jsonReader.ReadAsInt32().Value;
          }
          else if (readerValue.Equals("MulticlassAttributeGoldStarThreshold"))
          {
            MulticlassAttributeGoldStarThreshold = jsonReader.ReadAsInt32().Value;
          }          
          else if(readerValue.Equals("DefaultEquipmentSetID"))
          {
            DefaultEquipmentSetID = new Guid(jsonReader.ReadAsString());
          }
          else if(readerValue.Equals("Loadouts"))
          {
            Loadouts = ParseArray<CharacterCreationLoadout>(jsonReader);
          }          
          else if(readerValue.Equals("MaleAppearances"))
          {
            MaleAppearances = ParseArray<CharacterCreationAppearanceStructure>(jsonReader);
          }          
          else if(readerValue.Equals("FemaleAppearances"))
          {
            FemaleAppearances = ParseArray<CharacterCreationAppearanceStructure>(jsonReader);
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
