/*
 * Holds the game-wide item durability settings for weapons, shields and armor. It answers three
 * questions: which damage-tier mod applies to a given durability damage, how much damage destroys
 * an item, and which broken counterpart item replaces it. The data object finds its
 * ItemRepairSettingsComponent in AssignComponentLinks, and every setting property reads through
 * that component, so that call must run before any property or lookup is used. Instance lazily
 * caches the first such object ResourceManager returns, while Empty is a shared fallback.
 * ItemRepairSettingsGameDataReference resolves a serialized ID to the data object on first access
 * and exposes the same settings.
 */
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
  public class ItemRepairSettingsGameData : GameDataObject
  {
    /// <summary>
    /// Lazily built fallback returned by Empty; once created it is reused for every later call.
    /// </summary>
    private static ItemRepairSettingsGameData s_empty;
    private static ItemRepairSettingsGameData s_instance;

    /// <summary>
    /// Hides the base Empty so callers get a typed object; InitEmptyGameDataObject runs once, on
    /// the first access.
    /// </summary>
    public static new ItemRepairSettingsGameData Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new ItemRepairSettingsGameData();
          s_empty.InitEmptyGameDataObject();
        }
        return s_empty;
      }
    }
    /// <summary>
    /// Caches the first object ResourceManager returns; a null result is not cached, so the lookup
    /// repeats on the next access.
    /// </summary>
    public static ItemRepairSettingsGameData Instance
    {
      get
      {
        if (s_instance == null)
        {
          s_instance = ResourceManager.GetFirstGameDataObject<ItemRepairSettingsGameData>();
        }
        return s_instance;
      }
    }
    /// <summary>
    /// Type key for this data object; the reference class builds its s_dataTypeIDs from the same
    /// value.
    /// </summary>
    public const string DataTypeID = "9e97f282-f0c0-4f7c-a757-d0e09f638f87";
    public const string BundleName = "global";

    /// <summary>
    /// Set only by AssignComponentLinks; every forwarding property below dereferences it, so it is
    /// null until that method has run.
    /// </summary>
    public ItemRepairSettingsComponent ItemRepairSettingsComponent
    {
      get;
      private set;
    }
    public List<ItemModGameData> WeaponDamageMods
    {
      get
      {
        return ItemRepairSettingsComponent.WeaponDamageMods;
      }
    }
    public float WeaponDestroyThreshold
    {
      get
      {
        return ItemRepairSettingsComponent.WeaponDestroyThreshold;
      }
    }
    public List<ItemModGameData> ShieldDamageMods
    {
      get
      {
        return ItemRepairSettingsComponent.ShieldDamageMods;
      }
    }
    public float ShieldDestroyThreshold
    {
      get
      {
        return ItemRepairSettingsComponent.ShieldDestroyThreshold;
      }
    }
    public List<ItemModGameData> ArmorDamageMods
    {
      get
      {
        return ItemRepairSettingsComponent.ArmorDamageMods;
      }
    }
    public float ArmorDestroyThreshold
    {
      get
      {
        return ItemRepairSettingsComponent.ArmorDestroyThreshold;
      }
    }
    public ItemGameData BrokenWeaponItem
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenWeaponItem;
      }
    }
    public Guid BrokenWeaponItemID
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenWeaponItemID;
      }
    }
    public ItemGameData BrokenShieldItem
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenShieldItem;
      }
    }
    public Guid BrokenShieldItemID
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenShieldItemID;
      }
    }
    public ItemGameData BrokenArmorItem
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenArmorItem;
      }
    }
    public Guid BrokenArmorItemID
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenArmorItemID;
      }
    }
    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();
      // When the object has no such component, the component's Empty instance is used, so the
      // forwarding properties read default settings instead of failing on null.
      ItemRepairSettingsComponent = GetComponent(typeof(ItemRepairSettingsComponent)) as ItemRepairSettingsComponent;
      if (ItemRepairSettingsComponent == null)
      {
        ItemRepairSettingsComponent = GameData.ItemRepairSettingsComponent.Empty;
      }
    }

    /// <summary>
    /// Gets the item mod for shield 'durability' damage for a given damage value.
    /// </summary>
    /// <param name="damage">The damage.</param>
    /// <returns>The mod we should use to determine if a shield should be broken</returns>
    public ItemModGameData GetShieldDurabilityDamageMod(float damage)
    {
      //use item mod
      for (var i = ShieldDamageMods.Count - 1; i >= 0; i--)
      {
        // Scans from the last mod back and returns the first whose DurabilityDamage is at most
        // damage. With mods at 10, 25 and 50 and damage 30, index 2 fails and index 1 (25) is
        // returned. If the list is in ascending order, this is the highest tier reached.
        if (ShieldDamageMods[i].DurabilityDamage <= damage)
        {
          return ShieldDamageMods[i];
        }
      }
      // Reached when the list is empty or every mod's threshold exceeds damage, e.g. damage 5
      // against 10, 25 and 50; callers get the Empty mod rather than null.
      return ItemModGameData.Empty;
    }

    /// <summary>
    /// Gets the item mod for armor 'durability' damage for a given damage value.
    /// </summary>
    /// <param name="damage">The damage.</param>
    /// <returns>The mod we should use to determine if armor should be broken</returns>
    public ItemModGameData GetArmorDurabilityDamageMod(float damage)
    {
      //use item mod
      for (var i = ArmorDamageMods.Count - 1; i >= 0; i--)
      {
        // Same backward search as the shield lookup, over ArmorDamageMods.
        if (ArmorDamageMods[i].DurabilityDamage <= damage)
        {
          return ArmorDamageMods[i];
        }
      }
      return ItemModGameData.Empty;
    }

    /// <summary>
    /// Gets the item mod for weapon 'durability' damage for a given damage value.
    /// </summary>
    /// <param name="damage">The damage.</param>
    /// <returns>The mod we should use to determine if a weapon should be broken</returns>
    public ItemModGameData GetWeaponDurabilityDamageMod(float damage)
    {
      //use item mod
      for (var i = WeaponDamageMods.Count - 1; i >= 0; i--)
      {
        // Same backward search as the shield lookup, over WeaponDamageMods.
        if (WeaponDamageMods[i].DurabilityDamage <= damage)
        {
          return WeaponDamageMods[i];
        }
      }
      return ItemModGameData.Empty;
    }

    /// <summary>
    /// Gets the broken item based on the item data.
    /// </summary>
    /// <param name="itemData">The item data.</param>
    /// <returns>the broken item we should use for the specified item.</returns>
    public ItemGameData GetBrokenItem(ItemGameData itemData)
    {
      // Armor is tested first, so an item matching both Armor and Shield gets the broken armor
      // item.
      if (itemData.IsOfType(ItemType.Armor))
      {
        return BrokenArmorItem;
      }
      else if (itemData.IsOfType(ItemType.Shield))
      {
        return BrokenShieldItem;
      }
      else
      {
        // Any item that is neither armor nor shield, not only weapons, maps to the broken weapon
        // item.
        return BrokenWeaponItem;
      }
    }

    /// <summary>
    /// Gets the damage threshold for being destroyed for the specified item.
    /// </summary>
    /// <param name="item">The item.</param>
    public float GetDurabilityDamageToDestroy(EquippableGameData item)
    {
      // Weapons are recognized by their type, armor and shields by attached components. The checks
      // run in this order, so a weapon that also has an ArmorComponent still gets the weapon
      // threshold.
      if (item is WeaponGameData)
      {
        return WeaponDestroyThreshold;
      }
      else if (item.GetComponent<ArmorComponent>() != null)
      {
        return ArmorDestroyThreshold;
      }
      else if (item.GetComponent<ShieldComponent>() != null)
      {
        return ShieldDestroyThreshold;
      }
      // Items matching none of the three have no finite threshold, so no amount of durability
      // damage reaches it.
      return float.MaxValue;
    }
  }
  [Serializable]
  public class ItemRepairSettingsGameDataReference : GameDataReference
  {
    /// <summary>
    /// Same value as ItemRepairSettingsGameData.DataTypeID; it is the one data type ID this
    /// reference reports through GetDataTypes.
    /// </summary>
    static Guid[] s_dataTypeIDs = new[] { new Guid("9e97f282-f0c0-4f7c-a757-d0e09f638f87") };
    /// <summary>
    /// Cached result of AssignReference; after the first resolution it is never null, because a
    /// failed lookup stores Empty.
    /// </summary>
    ItemRepairSettingsGameData m_data;
    public override Guid[] GetDataTypes()
    {
      return s_dataTypeIDs;
    }
    protected override GameDataObject GetGameDataObject()
    {
      return Data;
    }

    /// <summary>
    /// Resolves lazily: the first read calls AssignReference, and later reads return the cached
    /// object.
    /// </summary>
    public ItemRepairSettingsGameData Data
    {
      get
      {
        if (m_data != null)
          return m_data;

        AssignReference();
        return m_data;
      }
    }

    public override void AssignReference()
    {
      base.AssignReference();
      // The as cast yields null both when no object has this ID and when the object is of another
      // type; both cases take the fallback below.
      m_data = ResourceManager.GetGameDataObject(ID) as ItemRepairSettingsGameData;
      if (m_data == null)
      {
        m_data = ItemRepairSettingsGameData.Empty;
        // During play the unresolved ID is cleared to Guid.Empty; in the editor it is left as
        // serialized.
        if (Application.isPlaying)
        {
          ID = Guid.Empty;
        }
      }
    }
    /// <summary>
    /// Resolves through AssignReference on first use, like Data; all the settings properties below
    /// read through this.
    /// </summary>
    public ItemRepairSettingsComponent ItemRepairSettingsComponent
    {
      get
      {
        if (m_data != null)
          return m_data.ItemRepairSettingsComponent;

        AssignReference();
        return m_data.ItemRepairSettingsComponent;
      }
    }
    public List<ItemModGameData> WeaponDamageMods
    {
      get
      {
        return ItemRepairSettingsComponent.WeaponDamageMods;
      }
    }
    public float WeaponDestroyThreshold
    {
      get
      {
        return ItemRepairSettingsComponent.WeaponDestroyThreshold;
      }
    }
    public List<ItemModGameData> ShieldDamageMods
    {
      get
      {
        return ItemRepairSettingsComponent.ShieldDamageMods;
      }
    }
    public float ShieldDestroyThreshold
    {
      get
      {
        return ItemRepairSettingsComponent.ShieldDestroyThreshold;
      }
    }
    public List<ItemModGameData> ArmorDamageMods
    {
      get
      {
        return ItemRepairSettingsComponent.ArmorDamageMods;
      }
    }
    public float ArmorDestroyThreshold
    {
      get
      {
        return ItemRepairSettingsComponent.ArmorDestroyThreshold;
      }
    }
    public ItemGameData BrokenWeaponItem
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenWeaponItem;
      }
    }
    public Guid BrokenWeaponItemID
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenWeaponItemID;
      }
    }
    public ItemGameData BrokenShieldItem
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenShieldItem;
      }
    }
    public Guid BrokenShieldItemID
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenShieldItemID;
      }
    }
    public ItemGameData BrokenArmorItem
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenArmorItem;
      }
    }
    public Guid BrokenArmorItemID
    {
      get
      {
        return ItemRepairSettingsComponent.BrokenArmorItemID;
      }
    }
  }
}
