/*
 * Describes a form change: the new appearance, temporary abilities and equipment, whether
 * equipment is removed, and the animation stance, controller and audio. Parse reads the plain
 * values and GUID references from the component's JSON object. UpdateReferences then turns each
 * GUID into the game data object it names through the provider. Where an ID is blank or cannot be
 * resolved, it substitutes an Empty object, so after that call FormVariation, AnimationAudio and
 * both lists hold no null references.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
  public class ChangeFormEffectComponent : GameDataComponent
  {
    // New form's appearance
    public String NewFormAppearance { get; private set; }

    // List of abilities to add to character while in form
    public List<GenericAbilityGameData> TempAbilities { get; private set; }
    /// <summary>
    /// Parse fills this ID list, and UpdateReferences builds TempAbilities from it entry by entry,
    /// so the two lists share indices.
    /// </summary>
    public List<Guid> TempAbilitiesIDs { get; private set; }

    // Should we remove the character's equipment?
    public bool RemoveEquipment { get; private set; }

    // List of equipment to mount onto character while in form
    public List<EquippableGameData> TempEquipment { get; private set; }
    public List<Guid> TempEquipmentIDs { get; private set; }

    // Animation stance
    public AnimationStanceGameData FormVariation { get; private set; }
    public Guid FormVariationID { get; private set; }

    // Animation override name (uses default if empty)
    public String AnimationController { get; private set; }

    // Audio for the animation set in AnimationController (uses default if empty)
    public AnimationAudioEventListGameData AnimationAudio { get; private set; }
    public Guid AnimationAudioID { get; private set; }

    // Reload Empty's component data
    static ChangeFormEffectComponent s_empty;
    /// <summary>
    /// Built on first access and reused afterwards. InitEmptyComponent gives its stance, audio and
    /// both lists non-null values, but its strings stay null.
    /// </summary>
    public static ChangeFormEffectComponent Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new ChangeFormEffectComponent();
          s_empty.InitEmptyComponent();
        }
        return s_empty;
      }
    }

    public override void UpdateReferences(IGameDataProvider gameDataManager)
    {
      // The as cast yields null both when no object has this ID and when the object is of another
      // type. Either way the Empty stance takes its place.
      FormVariation = gameDataManager.GetGameDataObject(FormVariationID) as AnimationStanceGameData;
      if (FormVariation == null)
      {
        FormVariation = AnimationStanceGameData.Empty;
      }

      AnimationAudio = gameDataManager.GetGameDataObject(AnimationAudioID) as AnimationAudioEventListGameData;
      if (AnimationAudio == null)
      {
        AnimationAudio = AnimationAudioEventListGameData.Empty;
      }

      // Rebuilt on every call, so a second call doesn't duplicate entries. Each ID adds exactly
      // one entry: IDs [A, Guid.Empty, B] with B unknown give [ability A, Empty, Empty]. A null ID
      // list leaves the list empty.
      TempAbilities = new List<GenericAbilityGameData>();
      if (TempAbilitiesIDs != null)
      {
        for (int i = 0; i < TempAbilitiesIDs.Count; ++i)
        {
          if (TempAbilitiesIDs[i] != Guid.Empty)
          {
            GenericAbilityGameData temp = gameDataManager.GetGameDataObject(TempAbilitiesIDs[i]) as GenericAbilityGameData;
            if (temp != null)
            {
              TempAbilities.Add(temp);
            }
            else
            {
              TempAbilities.Add(GenericAbilityGameData.Empty);
            }
          }
          else
          {
            TempAbilities.Add(GenericAbilityGameData.Empty);
          }
        }
      }

      // Follows the same one-entry-per-ID rule, using EquippableGameData.Empty for blank or
      // unresolved IDs.
      TempEquipment = new List<EquippableGameData>();
      if (TempEquipmentIDs != null)
      {
        for (int i = 0; i < TempEquipmentIDs.Count; ++i)
        {
          if (TempEquipmentIDs[i] != Guid.Empty)
          {
            EquippableGameData temp = gameDataManager.GetGameDataObject(TempEquipmentIDs[i]) as EquippableGameData;
            if (temp != null)
            {
              TempEquipment.Add(temp);
            }
            else
            {
              TempEquipment.Add(EquippableGameData.Empty);
            }
          }
          else
          {
            TempEquipment.Add(EquippableGameData.Empty);
          }
        }
      }
    }

    protected override void InitEmptyComponent()
    {
      FormVariation = AnimationStanceGameData.Empty;
      AnimationAudio = AnimationAudioEventListGameData.Empty;
      TempAbilities = new List<GenericAbilityGameData>();
      TempEquipment = new List<EquippableGameData>();
    }

    /// <summary>
    /// Returns at the first EndObject token this loop sees. Properties absent from the JSON keep
    /// their previous values. If UpdateReferences runs before this, it finds Guid.Empty and null
    /// lists and yields only Empty placeholders.
    /// </summary>
    public override void Parse(JsonTextReader jsonReader)
    {
      while (jsonReader.Read())
      {
        if (jsonReader.TokenType == JsonToken.PropertyName)
        {
          String readerValue = jsonReader.Value as String;
          if (readerValue.Equals("NewFormAppearance"))
          {
            NewFormAppearance = jsonReader.ReadAsString();
          }
          else if (readerValue.Equals("TempAbilitiesIDs"))
          {
            TempAbilitiesIDs = ParseGuidArray(jsonReader);
          }
          else if (readerValue.Equals("RemoveEquipment"))
          {
            // Boolean.Parse accepts true or false in any letter case and throws on null or any
            // other text.
            RemoveEquipment = Boolean.Parse(jsonReader.ReadAsString());
          }
          else if (readerValue.Equals("TempEquipmentIDs"))
          {
            TempEquipmentIDs = ParseGuidArray(jsonReader);
          }
          else if (readerValue.Equals("FormVariationID"))
          {
            // The Guid constructor throws on malformed text, so a bad ID stops the parse instead
            // of becoming Guid.Empty.
            FormVariationID = new Guid(jsonReader.ReadAsString());
          }
          else if (readerValue.Equals("AnimationController"))
          {
            AnimationController = jsonReader.ReadAsString();
          }
          else if (readerValue.Equals("AnimationAudioID"))
          {
            AnimationAudioID = new Guid(jsonReader.ReadAsString());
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
