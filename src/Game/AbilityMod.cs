/*
 * Models an ability modification that ties a mod's game data to the talent that grants it and to
 * the ability that owns it. It forwards display queries to the talent or mod data, and
 * status-effect and keyword queries to the owning ability. The owner is persisted only as a GUID:
 * PreSave copies the owner's ID into AbilityOwnerGuid, Save and Load write and read three GUIDs
 * after the base state, and PostLoad turns the stored GUID back into the owner object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Onyx;
using UnityEngine;

using Game.GameData;

namespace Game
{
  [Serializable]
  public class AbilityMod : OnyxObject, IGameDataInstance, IInspectable, IStatusEffectOrigin, IDisplayName, IIcon, IKeywordSource, IStatusEffectOriginLite
  {
    /********* HIDDEN SELF *********/
    [NonSerialized]
    private int m_loadVersion = 0;

    public AbilityMod()
    { }

    public static readonly System.Guid TypeID = new System.Guid("3e30eb8b-f0c2-464a-8ec3-364902bf680d");
    public override System.Guid GetTypeID() { return TypeID; }

    /// <summary>
    /// AbilityOwnerGuid is not set here; it is filled from AbilityOwner only when PreSave runs.
    /// </summary>
    public AbilityMod(AbilityModGameData modData, GenericTalentGameData talentOrigin, GenericAbility abilityOwner)
    {
      AbilityModData = modData;
      TalentOrigin = talentOrigin;
      AbilityOwner = abilityOwner;
    }

    /********* PERSISTENT SELF *********/
    public const int SaveVersion = 1;

    public override int GetSaveVersion()
    {
      return SaveVersion;
    }

    [Serializable]
    private class PersistentData
    {
      /// <summary>
      /// These fields are excluded from built-in serialization and are written by hand in Save and
      /// SaveJson, then read back in LoadVersion1.
      /// </summary>
      [NonSerialized]
      public AbilityModGameData AbilityModData = AbilityModGameData.Empty;
      [NonSerialized]
      public GenericTalentGameData TalentOrigin = GenericTalentGameData.Empty;
      [NonSerialized]
      public Guid AbilityOwnerGuid = new Guid("00000000-0000-0000-0000-000000000000");
    }

    /// <summary>
    /// This property and the two below read and write the fields of m_persistentAbilityMod, so the
    /// state that Save writes is exactly what these properties expose.
    /// </summary>
    public AbilityModGameData AbilityModData
    {
      get { return m_persistentAbilityMod.AbilityModData; }
      set { m_persistentAbilityMod.AbilityModData = value; }
    }

    public GenericTalentGameData TalentOrigin
    {
      get { return m_persistentAbilityMod.TalentOrigin; }
      set { m_persistentAbilityMod.TalentOrigin = value; }
    }

    public Guid AbilityOwnerGuid
    {
      get { return m_persistentAbilityMod.AbilityOwnerGuid;}
      set { m_persistentAbilityMod.AbilityOwnerGuid = value; }
    }

    [HideInInspector]
    private PersistentData m_persistentAbilityMod = new PersistentData();

    public override void Save(BinaryWriter writer)
    {
      // The base class version is written before the base state so that LoadVersion1 can read it
      // and pass it to base.Load. The write order here must match the read order there.
      writer.WriteInt(base.GetSaveVersion());
      base.Save(writer);

      // Save native types
      if (m_persistentAbilityMod.AbilityModData != null)
      {
        // Only the data object's ID is stored. A null reference is saved as Guid.Empty.
        writer.WriteGuid(m_persistentAbilityMod.AbilityModData.ID);
      }
      else
      {
        writer.WriteGuid(System.Guid.Empty);
      }
      if (m_persistentAbilityMod.TalentOrigin != null)
      {
        writer.WriteGuid(m_persistentAbilityMod.TalentOrigin.ID);
      }
      else
      {
        writer.WriteGuid(System.Guid.Empty);
      }
      writer.WriteGuid(m_persistentAbilityMod.AbilityOwnerGuid);
    }

    public override void SaveJson(StringBuilder writer)
    {
      base.SaveJson(writer);

      // Save native types
      if (m_persistentAbilityMod.AbilityModData != null)
      {
        writer.WriteJsonGuid("AbilityModData", m_persistentAbilityMod.AbilityModData.ID);
      }
      else
      {
        writer.WriteJsonGuid("AbilityModData", System.Guid.Empty);
      }
      // Commas go only between fields, so the last field is written without a trailing comma.
      writer.WriteJsonComma();

      if (m_persistentAbilityMod.TalentOrigin != null)
      {
        writer.WriteJsonGuid("TalentOrigin", m_persistentAbilityMod.TalentOrigin.ID);
      }
      else
      {
        writer.WriteJsonGuid("TalentOrigin", System.Guid.Empty);
      }
      writer.WriteJsonComma();
      writer.WriteJsonGuid("AbilityOwnerGuid", m_persistentAbilityMod.AbilityOwnerGuid);
    }

    public override void Load(BinaryReader reader, int version)
    {
      m_loadVersion = version;
      // Version 1 is the only accepted layout. Any other value throws instead of reading unknown
      // data.
      switch (m_loadVersion)
      {
        case 1: LoadVersion1(reader); break;
        default: throw new Exception("Invalid version number " + version + " passed into AbilityMod.");
      }
    }

    public override void LoadJson(JsonTextReader jsonReader)
    {
      
    }

    private void LoadVersion1(BinaryReader reader)
    {
      int baseVersion = reader.ReadInt();
      base.Load(reader, baseVersion);

      // The GUID is resolved through ResourceManager. The `as` cast gives null when no object is
      // found or the object has a different type, and that null is then replaced with the Empty
      // placeholder so later calls never see a null.
      m_persistentAbilityMod.AbilityModData = ResourceManager.GetGameDataObject(reader.ReadGuid()) as AbilityModGameData;
      if (m_persistentAbilityMod.AbilityModData == null)
      {
        m_persistentAbilityMod.AbilityModData = AbilityModGameData.Empty;
      }
      m_persistentAbilityMod.TalentOrigin = ResourceManager.GetGameDataObject(reader.ReadGuid()) as GenericTalentGameData;
      if (m_persistentAbilityMod.TalentOrigin == null)
      {
        m_persistentAbilityMod.TalentOrigin = GenericTalentGameData.Empty;
      }
      // Only the raw GUID is read here. The owning ability is looked up later, in PostLoad, once
      // all objects are loaded.
      m_persistentAbilityMod.AbilityOwnerGuid = reader.ReadGuid();
    }

    // Get owner from guid pointer
    public GenericAbility AbilityOwner { get; private set; }

    public override void PreSave()
    {
      // The stored GUID is refreshed from the live owner before Save writes it. For example, a
      // null owner is saved as Guid.Empty.
      AbilityOwnerGuid = AbilityOwner == null ? Guid.Empty : AbilityOwner.GetUniqueID();

      base.PreSave();
    }

    public override void PostLoad()
    {
      // The `as` cast leaves AbilityOwner null if no object has this ID or the object found is not
      // a GenericAbility.
      AbilityOwner = OnyxObject.FindObjectByID(AbilityOwnerGuid) as GenericAbility;

      base.PostLoad();
    }

    public GameDataObject GetGameData()
    {
      return AbilityModData;
    }

    public string GetName(Gender gender)
    {
      // The name is built by appending string-table entry 1731, formatted with the talent's name,
      // to the owning ability's name. The gender argument is not used.
      return IDisplayNameUtilities.GetName(AbilityOwner) + GuiStringTable.Format(1731, IDisplayNameUtilities.GetName(TalentOrigin));
    }

    public SpriteKey GetSpriteIcon()
    {
      return TalentOrigin.GetSpriteIcon();
    }

    public string GetStatBlock(GameObject owner)
    {
      return AbilityModData.GetString(owner);
    }

    public string GetTypeBlock()
    {
      return TalentOrigin.GetTypeBlock();
    }

    public string GetFlavorText()
    {
      return TalentOrigin.GetFlavorText();
    }

    /// <summary>
    /// The effects passed in are returned unchanged, so the mod adds no extra stat-block effects.
    /// </summary>
    public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
    {
      return stringEffects;
    }

    public InspectWindowType GetInspectWindowType()
    {
      return InspectWindowType.Small;
    }

    /// <summary>
    /// This method and the status-effect and keyword methods below all delegate to AbilityOwner.
    /// Effects and keywords from the mod are therefore reported as if they came from its owning
    /// ability.
    /// </summary>
    public IStatusEffectOrigin GetOrigin()
    {
      return AbilityOwner;
    }

    public GameObject GetStatusEffectOriginGameObjectOwner()
    {
      return AbilityOwner.GetStatusEffectOriginGameObjectOwner();
    }

    public float GetStatusEffectDurationOverride()
    {
      return AbilityOwner.GetStatusEffectDurationOverride();
    }

    public void OnEffectClear(StatusEffectInstance statusEffect)
    {
      AbilityOwner.OnEffectClear(statusEffect);
    }

    public bool HasKeyword(KeywordGameData keyword)
    {
      return AbilityOwner.HasKeyword(keyword);
    }

    public IEnumerable<KeywordGameData> GetKeywords()
    {
      return AbilityOwner.GetKeywords();
    }

    public bool HasAdditionalStatusEffectKeyword(KeywordGameData keyword)
    {
      return AbilityOwner.HasAdditionalStatusEffectKeyword(keyword);
    }

    public IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords()
    {
      return AbilityOwner.GetAdditionalStatusEffectKeywords();
    }

    public FormattableTarget GetSelfTarget()
    {
      return StatBlockUtils.TARGET_SELF;
    }
  }
}
