/*
 * Describes one conditional block of custom AI: two display string ids in different string tables,
 * arrays of conditional sets and action sets, an allowed movement type and a cooldown. Parse fills
 * these from JSON. UpdateReferences normalises both arrays and passes the provider to every
 * element, so each nested CustomAIActionSet resolves its own GUIDs in the same pass.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
  public class CustomAIConditionalActionSet : GameDataStructure
  {
    public int DisplayString { get; private set; }

    /// <summary>
    /// DisplayString is looked up in the CustomAI table, while DisplayStringOld below uses the Gui
    /// table; the two ids are not interchangeable.
    /// </summary>
    public StringTableType DisplayStringStringTable => StringTableType.CustomAI;

    public string GetDisplayString() => StringTableManager.GetText(StringTableType.CustomAI, this.DisplayString);

    public string GetDisplayString(Gender gender) => StringTableManager.GetText(StringTableType.CustomAI, this.DisplayString, gender);

    public int DisplayStringOld { get; private set; }

    public StringTableType DisplayStringOldStringTable => StringTableType.Gui;

    public string GetDisplayStringOld() => StringTableManager.GetText(StringTableType.Gui, this.DisplayStringOld);

    public string GetDisplayStringOld(Gender gender) => StringTableManager.GetText(StringTableType.Gui, this.DisplayStringOld, gender);

    public CustomAIConditionalSet[] ConditionalSets { get; set; }

    public CustomAIActionSet[] ActionSets { get; set; }

    public AllowedMovementToTargetType AllowedMovementToTarget { get; private set; }

    public float Cooldown { get; private set; }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // Null arrays, left when the JSON omits the property, become empty arrays before iteration.
      // Conditional sets are updated before action sets, and every element must be non-null.
      if (this.ConditionalSets == null)
        this.ConditionalSets = new CustomAIConditionalSet[0];
      for (int index = 0; index < this.ConditionalSets.Length; ++index)
        this.ConditionalSets[index].UpdateReferences(gameDataManager);
      if (this.ActionSets == null)
        this.ActionSets = new CustomAIActionSet[0];
      for (int index = 0; index < this.ActionSets.Length; ++index)
        this.ActionSets[index].UpdateReferences(gameDataManager);
    }

    protected override void InitEmptyComponent()
    {
      this.ConditionalSets = new CustomAIConditionalSet[0];
      this.ActionSets = new CustomAIActionSet[0];
      // Both string ids default to -1 on an empty instance instead of 0.
      this.DisplayString = -1;
      this.DisplayStringOld = -1;
    }

    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          string propertyName = jsonReader.Value as string;
          // Integer ids use ReadAsInt32().Value and the cooldown uses ReadAsDecimal().Value, so a
          // JSON null for any of them throws; the cooldown is narrowed to float.
          if (propertyName.Equals("DisplayString"))
            this.DisplayString = jsonReader.ReadAsInt32().Value;
          else if (propertyName.Equals("DisplayStringOld"))
            this.DisplayStringOld = jsonReader.ReadAsInt32().Value;
          else if (propertyName.Equals("ConditionalSets"))
            this.ConditionalSets = GameDataObject.ParseArray<CustomAIConditionalSet>(jsonReader);
          else if (propertyName.Equals("ActionSets"))
            this.ActionSets = GameDataObject.ParseArray<CustomAIActionSet>(jsonReader);
          else if (propertyName.Equals("AllowedMovementToTarget"))
            this.AllowedMovementToTarget = (AllowedMovementToTargetType) Enum.Parse(typeof (AllowedMovementToTargetType), jsonReader.ReadAsString());
          else if (propertyName.Equals("Cooldown"))
            this.Cooldown = (float) jsonReader.ReadAsDecimal().Value;
        }
        else if (jsonReader.TokenType == JsonToken.EndObject)
          break;
      }
    }
  }
}
