/*
 * Extends Item with what an equipment piece carries at runtime: attached item mods, an optional
 * grimoire and soulbind, durability wear, loot-drop rules, a lazily built summon attack and a
 * rendered model. Every saved field lives in one PersistentData instance reached through wrapper
 * properties, so Save, the versioned LoadVersionN readers, Clone and PreSave/PostLoad all share
 * that storage. Equip checks WhyCantEquip, sets the owner, applies proficiency and mod effects,
 * summons a pet and builds the renderer, and UnEquip tears these down again. Mod changes on a
 * stacked item go to an unstacked instance that is then restacked. PreSave turns live references
 * into object ids, and PostLoad resolves them after all objects exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Newtonsoft.Json;

using UnityEngine;

using Game.UI;
using Game.GameData;

using Onyx;

namespace Game
{
    /// <summary>
    /// The IEnumerable&lt;ItemMod&gt; implementation walks AttachedItemMods directly, and the
    /// IStatusEffectContextChildSource implementation hands out those same mods as child
    /// status-effect sources, so both views always agree with the mod list.
    /// </summary>
    [Serializable]
    public class Equippable : Item, IStatusEffectContextChildSource, IEnumerable<ItemMod>
    {
        /// <summary>
        /// Single backing store for every saved field; the wrapper properties below read and write
        /// its fields directly, and each LoadVersionN calls Clear on it before reading. The fields
        /// inside carry NonSerialized, so they are persisted only through Save and the LoadVersionN
        /// readers, not by attribute-driven serialization.
        /// </summary>
        [HideInInspector]
        private PersistentData m_persistentEquippable = new PersistentData();

        // Constants
        public const Int32 SaveVersion = 6;

        // Types
        public static readonly Guid TypeID = new Guid("1b9ba934-854b-4b78-9f60-edb54e70e542");

        /// <summary>
        /// Holds the version passed to Load so PostLoad can apply upgrades that depend on it: after
        /// a load below version 5 with no mods read, PostLoad attaches the starting mods from data.
        /// </summary>
        [NonSerialized]
        private Int32 m_loadVersion = 0;

        // Constructor

        public Equippable()
        {
            // Stores the damage handler once as a delegate field, so Equip subscribes and UnEquip
            // unsubscribes the very same delegate instance on the owner's Health.OnDamaged event.
            m_onEquippedOwnerDamaged = OnEquippedOwnerDamaged;
        }

        //
        // class OnyxObject
        //

        public override Guid    GetTypeID()
        {
            // Returned so code that serializes items can record this concrete class; the readers
            // in this class resolve such type guids back to classes through
            // SaveLoadManager.GetObjectTypeForIPersistentGuid.
            return TypeID;
        }

        // class Item
        public override Int32   GetSaveVersion()
        {
            // Reported as this class's own format version; Load accepts 1 through 6 and throws for
            // any other value, so raising this number needs a matching LoadVersionN case.
            return SaveVersion;
        }

        //
        // class Equippable
        //

        public List<ItemMod>    AttachedItemMods
        {
            // Replaces the whole list reference in the persistent store. This list is the one Save
            // writes, the loaders append to, the mod helpers add to and remove from, and
            // GetEnumerator walks.
            set
            {
                m_persistentEquippable.AttachedItemMods = value;
            }
            get
            {
                return m_persistentEquippable.AttachedItemMods;
            }
        }

        /// <summary>
        /// Non-null only when FirstTimeInitialize created one from a GrimoireComponent or a loaded
        /// stream contained one; IsGrimoire, the {0} substitution in GetName, and HasSameUniqueData
        /// all key off whether it is null.
        /// </summary>
        public Grimoire         Grimoire
        {
            set
            {
                m_persistentEquippable.Grimoire = value;
            }
            get
            {
                return m_persistentEquippable.Grimoire;
            }
        }

        /// <summary>
        /// When set it can override the small and large icons and the model, adds a line to the
        /// type block and text to the flavor text, stops characters other than its bound one from
        /// equipping outside the paperdoll, and makes HasSameUniqueData return false.
        /// </summary>
        public Soulbind         Soulbind
        {
            set
            {
                m_persistentEquippable.Soulbind = value;
            }
            get
            {
                return m_persistentEquippable.Soulbind;
            }
        }

        /// <summary>
        /// Persistent and should be saved/load.  Prevents this specific Equippable from being
        /// loot dropped.
        /// </summary>
        public Boolean          NeverDropAsLoot
        {
            // Only this per-instance flag is saved with the item; AddDurabilityDamage checks
            // ItemData.NeverDropAsLoot instead, which is the data-level flag, so setting this one
            // does not stop wear.
            set
            {
                m_persistentEquippable.NeverDropAsLoot = value;
            }
            get
            {
                return m_persistentEquippable.NeverDropAsLoot;
            }
        }

        /// <summary>
        /// Persistent and should be saved/loaded.  If NeverDropAsLoot == true, this can optionally
        /// provide an alternative version of this equippable that WILL be loot droppable.
        /// </summary>
        public EquippableGameData LootDropAlternativeData
        {
            // The loaders replace any guid that does not resolve to EquippableGameData with
            // EquippableGameData.Empty, so a loaded item holds Empty rather than null; a null
            // assigned here is written by Save as Guid.Empty.
            set
            {
                m_persistentEquippable.LootDropAlternativeData = value;
            }
            get
            {
                return m_persistentEquippable.LootDropAlternativeData;
            }
        }

        /// <summary>
        /// Auto attempts to grant a proficiency ability if conditions are met.
        /// </summary>
        private Boolean         IsGrantingProficiencyAbility
        {
            // Guard flag: GrantProficiencyAbility adds the ability only when it is false, and
            // RemoveProficiencyAbility removes it only when it is true. Because it is saved, the
            // grant state survives a save and load.
            set
            {
                m_persistentEquippable.IsGrantingProficiencyAbility = value;
            }
            get
            {
                return m_persistentEquippable.IsGrantingProficiencyAbility;
            }
        }

        /// <summary>
        /// Carries the talking item's object id only across a save: PreSave fills it from the live
        /// TalkingItem, Save writes it, and PostLoad resolves it back to the component and then
        /// clears it.
        /// </summary>
        private Guid            m_talkingItemGuid
        {
            set
            {
                m_persistentEquippable.m_talkingItemGuid = value;
            }
            get
            {
                return m_persistentEquippable.m_talkingItemGuid;
            }
        }

        /// <summary>
        /// Carries the owner's object id across a save: PreSave fills it from EquippedOwner and
        /// PostLoad resolves it back through the EquippedOwner setter before clearing it.
        /// </summary>
        private Guid            m_equippedOwnerGuid
        {
            set
            {
                m_persistentEquippable.m_equippedOwnerGuid = value;
            }
            get
            {
                return m_persistentEquippable.m_equippedOwnerGuid;
            }
        }

        /// <summary>
        /// Amount of durability damage the equippable owner has caused this item
        /// to take. 0 = none, 1 = 1 hit, etc.
        /// </summary>
        protected float DurabilityDamage
        {
            // Counts wear in hits, as the summary says; AddDurabilityDamage caps it at the destroy
            // threshold from ItemRepairSettingsGameData, and ClearDurabilityDamage brings it back
            // to 0 through the same path.
            set
            {
                m_persistentEquippable.DurabilityDamage = value;
            }
            get
            {
                return m_persistentEquippable.DurabilityDamage;
            }
        }

        /// <summary>
        /// When its AttackSummon is set, the AttackSummon getter uses it in preference to the
        /// item's own data. That getter dereferences this field, so the defaults, Clear and the
        /// loaders keep it at EquippableGameData.Empty rather than null.
        /// </summary>
        public EquippableGameData OverrideAttackSummonItem
        {
            set
            {
                m_persistentEquippable.OverrideAttackSummonItem = value;
            }
            get
            {
                return m_persistentEquippable.OverrideAttackSummonItem;
            }
        }

        //
        // class Item
        //

        public override void Save(BinaryWriter writer)
        {
            // Writes the base class's version first; every LoadVersionN reads this int back and
            // hands it to base.Load, so these two writes and the reads that mirror them must stay
            // in this order.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);

            // Attached item mods

            PersistentUtils.WriteInt(writer, AttachedItemMods.Count);

            // Each mod is framed by its own save version and type guid so a loader can create the
            // right class with Activator and call Load with the matching version. PreSave runs
            // right before each mod's Save so it can capture references while objects are live.
            for (int i = 0; i < AttachedItemMods.Count; i++)
            {
                PersistentUtils.WriteInt(writer, AttachedItemMods[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, AttachedItemMods[i].GetTypeID());

                AttachedItemMods[i].PreSave();
                AttachedItemMods[i].Save(writer);
            }

            // Grimoire data
            if (Grimoire == null)
            {
                // A presence flag comes first; the readers check it before reading the grimoire's
                // version, type guid and body, so a null grimoire costs only this one bool.
                PersistentUtils.WriteBool(writer, false);
            }
            else
            {
                PersistentUtils.WriteBool(writer, true);

                PersistentUtils.WriteInt(writer, Grimoire.GetSaveVersion());
                PersistentUtils.WriteGuid(writer, Grimoire.GetTypeID());

                Grimoire.PreSave();
                Grimoire.Save(writer);
            }

            // Soulbind data
            if (Soulbind == null)
            {
                // Same presence-flag framing as the grimoire, read back by the loaders in the same
                // position.
                PersistentUtils.WriteBool(writer, false);
            }
            else
            {
                PersistentUtils.WriteBool(writer, true);

                PersistentUtils.WriteInt(writer, Soulbind.GetSaveVersion());
                PersistentUtils.WriteGuid(writer, Soulbind.GetTypeID());

                Soulbind.PreSave();
                Soulbind.Save(writer);
            }

            // From here the order must match LoadVersion6 field by field: never-drop flag,
            // alternative-data guid, proficiency flag, talking-item guid, owner guid, durability
            // float, summon-override guid.
            PersistentUtils.WriteBool(writer, NeverDropAsLoot);

            // Game data is saved by its ID, with Guid.Empty standing for null; the loaders map any
            // guid that does not resolve to EquippableGameData back to EquippableGameData.Empty.
            if (LootDropAlternativeData != null)
            {
                PersistentUtils.WriteGuid(writer, LootDropAlternativeData.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, Guid.Empty);
            }

            PersistentUtils.WriteBool(writer, IsGrantingProficiencyAbility);

            // These ids are whatever PreSave last stored; Save does not call PreSave for this
            // object, so the caller must run it first for them to reflect the current owner and
            // talking item.
            PersistentUtils.WriteGuid(writer, m_talkingItemGuid);
            PersistentUtils.WriteGuid(writer, m_equippedOwnerGuid);

            // Written as a float, so fractional wear such as 2.5 survives a save and load.
            PersistentUtils.WriteFloat(writer, DurabilityDamage);
            // Only version 6 readers consume this trailing guid; older layouts end before it.
            if (OverrideAttackSummonItem != null)
            {
                PersistentUtils.WriteGuid(writer, OverrideAttackSummonItem.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, Guid.Empty);
            }
        }

        /// <summary>
        /// Writes the same fields as Save as JSON text, placing every separating comma explicitly;
        /// unlike Save it writes no version numbers and no per-mod type guids.
        /// </summary>
        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);

            // Attached item mods

            PersistentUtils.WriteJsonArrayBegin(writer, "AttachedItemMods");

            for (int i = 0; i < AttachedItemMods.Count; i++)
            {
                // A comma goes before every element except the first, so three mods get two
                // separators and an empty list writes only the array brackets.
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                // Each mod's fields are wrapped in their own object braces, with PreSave run just
                // before the mod writes itself.
                PersistentUtils.WriteJsonObjectBegin(writer);

                AttachedItemMods[i].PreSave();
                AttachedItemMods[i].SaveJson(writer);

                PersistentUtils.WriteJsonObjectEnd(writer);
            }

            PersistentUtils.WriteJsonArrayEnd(writer);
            // Separates the mod array from the grimoire entry that follows.
            PersistentUtils.WriteJsonComma(writer);

            // Grimoire data
            if (Grimoire != null)
            {
                // Only when a grimoire exists is its type guid written under a Type key, followed
                // by the grimoire's own fields.
                PersistentUtils.WriteJsonGuid(writer, "Type", Grimoire.GetTypeID());

                Grimoire.PreSave();
                Grimoire.SaveJson(writer);
            }
            PersistentUtils.WriteJsonComma(writer);

            // Soulbind data
            if (Soulbind != null)
            {
                // Same handling as the grimoire: type guid under a Type key, PreSave, then the
                // soulbind's own fields.
                PersistentUtils.WriteJsonGuid(writer, "Type", Soulbind.GetTypeID());

                Soulbind.PreSave();
                Soulbind.SaveJson(writer);
            }
            PersistentUtils.WriteJsonComma(writer);


            // From here the keys match the property names, written in the same order as the binary
            // Save.
            PersistentUtils.WriteJsonBool(writer, "NeverDropAsLoot", NeverDropAsLoot);

            PersistentUtils.WriteJsonComma(writer);

            if (LootDropAlternativeData != null)
            {
                // As in Save, game data is written by its ID and null becomes Guid.Empty.
                PersistentUtils.WriteJsonGuid(writer, "LootDropAlternativeData", LootDropAlternativeData.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "LootDropAlternativeData", Guid.Empty);
            }

            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonBool(writer, "IsGrantingProficiencyAbility", IsGrantingProficiencyAbility);

            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonGuid(writer, "m_talkingItemGuid", m_talkingItemGuid);

            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonGuid(writer, "m_equippedOwnerGuid", m_equippedOwnerGuid);

            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonFloat(writer, "DurabilityDamage", DurabilityDamage);

            PersistentUtils.WriteJsonComma(writer);

            if (OverrideAttackSummonItem != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "OverrideAttackSummonItem", OverrideAttackSummonItem.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "OverrideAttackSummonItem", Guid.Empty);
            }
        }

        /// <summary>
        /// Dispatches on the version read by the caller; each LoadVersionN reads the base class's
        /// own version int first and then this class's fields in that version's layout. Keeping the
        /// version lets PostLoad run upgrades that depend on it.
        /// </summary>
        public override void Load(BinaryReader reader, Int32 version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
            case 6: LoadVersion6(reader); break;
            case 5: LoadVersion5(reader); break;
            case 4: LoadVersion4(reader); break;
            case 3: LoadVersion3(reader); break;
            case 2: LoadVersion2(reader); break;
            case 1: LoadVersion1(reader); break;
            // Any version outside 1 to 6, including 0 or a newer one, throws instead of guessing a
            // layout, which stops the reader from misaligning on the fields that follow.
            default: throw new Exception("Invalid version number " + version + " passed into Equippable.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        /// <summary>
        /// Reads exactly the layout Save writes today: base version and base data, the mod list,
        /// optional grimoire and soulbind, then the trailing fields ending with the summon-override
        /// guid.
        /// </summary>
        private void LoadVersion6(BinaryReader reader)
        {
            // Versioning is taken care of outside this class.
            int version = PersistentUtils.ReadInt(reader);
            // The int just read is the base class's version, written first by Save, and it selects
            // the base layout.
            base.Load(reader, version);

            // Clearing first empties the mod list that the loop below appends to; without it,
            // loading into an instance that already holds mods would keep them alongside the
            // loaded ones.
            m_persistentEquippable.Clear();


            // Attached item mods

            var itemModCount = PersistentUtils.ReadInt(reader);
            // The count read just before bounds the loop, so a count of 0 reads no mod blocks.
            for (int i = 0; i < itemModCount; i++)
            {
                var modVersion = PersistentUtils.ReadInt(reader);
                // The stored type guid is mapped back to a class by SaveLoadManager, instantiated
                // through its parameterless constructor, then loaded with the version stored
                // beside it.
                var modType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                // The as cast gives null when the guid maps to a class that is not an ItemMod, and
                // calling Load on that null then throws a NullReferenceException.
                var newMod = Activator.CreateInstance(modType) as ItemMod;
                newMod.Load(reader, modVersion);
                m_persistentEquippable.AttachedItemMods.Add(newMod);
            }

            // Grimoire data
            bool hasGrimoire = PersistentUtils.ReadBool(reader);
            // Only when the presence flag is set are the grimoire's version, type guid and body
            // read; otherwise the next bytes belong to the soulbind flag.
            if (hasGrimoire)
            {
                var grimoireVersion = PersistentUtils.ReadInt(reader);
                var grimoireType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Grimoire = Activator.CreateInstance(grimoireType) as Grimoire;
                m_persistentEquippable.Grimoire.Load(reader, grimoireVersion);
            }

            // Soulbind data
            bool hasSoulbind = PersistentUtils.ReadBool(reader);
            // Same framing as the grimoire: version, type guid, then the soulbind's own Load.
            if (hasSoulbind)
            {
                var soulbindVersion = PersistentUtils.ReadInt(reader);
                var soulbindType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Soulbind = Activator.CreateInstance(soulbindType) as Soulbind;
                m_persistentEquippable.Soulbind.Load(reader, soulbindVersion);
            }

            m_persistentEquippable.NeverDropAsLoot = PersistentUtils.ReadBool(reader);

            var alternativeDataGuid = PersistentUtils.ReadGuid(reader);
            // The as cast and the fallback below turn both a null lookup result and data of
            // another type into EquippableGameData.Empty.
            m_persistentEquippable.LootDropAlternativeData = ResourceManager.GetGameDataObject(alternativeDataGuid) as EquippableGameData;
            if (m_persistentEquippable.LootDropAlternativeData == null)
            {
                m_persistentEquippable.LootDropAlternativeData = EquippableGameData.Empty;
            }

            m_persistentEquippable.IsGrantingProficiencyAbility = PersistentUtils.ReadBool(reader);

            m_persistentEquippable.m_talkingItemGuid = PersistentUtils.ReadGuid(reader);

            m_persistentEquippable.m_equippedOwnerGuid = PersistentUtils.ReadGuid(reader);
            // Durability is present from version 4 onward.
            m_persistentEquippable.DurabilityDamage = PersistentUtils.ReadFloat(reader);

            var summonItemDataGuid = PersistentUtils.ReadGuid(reader);
            // Resolved the same way as the alternative data, so a missing or mismatched summon
            // item becomes EquippableGameData.Empty rather than null.
            m_persistentEquippable.OverrideAttackSummonItem = ResourceManager.GetGameDataObject(summonItemDataGuid) as EquippableGameData;
            if (m_persistentEquippable.OverrideAttackSummonItem == null)
            {
                m_persistentEquippable.OverrideAttackSummonItem = EquippableGameData.Empty;
            }
        }

        /// <summary>
        /// Same as version 6 except the stream ends after the durability float;
        /// OverrideAttackSummonItem keeps the EquippableGameData.Empty value that Clear set.
        /// </summary>
        private void LoadVersion5(BinaryReader reader)
        {
            // Versioning is taken care of outside this class.
            int version = PersistentUtils.ReadInt(reader);
            // As in every layout, the base class's version int precedes the base data.
            base.Load(reader, version);

            m_persistentEquippable.Clear();


            // Attached item mods

            var itemModCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < itemModCount; i++)
            {
                var modVersion = PersistentUtils.ReadInt(reader);
                var modType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                var newMod = Activator.CreateInstance(modType) as ItemMod;
                newMod.Load(reader, modVersion);
                m_persistentEquippable.AttachedItemMods.Add(newMod);
            }

            // Grimoire data
            bool hasGrimoire = PersistentUtils.ReadBool(reader);
            if (hasGrimoire)
            {
                var grimoireVersion = PersistentUtils.ReadInt(reader);
                var grimoireType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Grimoire = Activator.CreateInstance(grimoireType) as Grimoire;
                m_persistentEquippable.Grimoire.Load(reader, grimoireVersion);
            }

            // Soulbind data
            bool hasSoulbind = PersistentUtils.ReadBool(reader);
            if (hasSoulbind)
            {
                var soulbindVersion = PersistentUtils.ReadInt(reader);
                var soulbindType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Soulbind = Activator.CreateInstance(soulbindType) as Soulbind;
                m_persistentEquippable.Soulbind.Load(reader, soulbindVersion);
            }

            m_persistentEquippable.NeverDropAsLoot = PersistentUtils.ReadBool(reader);

            var alternativeDataGuid = PersistentUtils.ReadGuid(reader);
            m_persistentEquippable.LootDropAlternativeData = ResourceManager.GetGameDataObject(alternativeDataGuid) as EquippableGameData;
            if (m_persistentEquippable.LootDropAlternativeData == null)
            {
                m_persistentEquippable.LootDropAlternativeData = EquippableGameData.Empty;
            }

            m_persistentEquippable.IsGrantingProficiencyAbility = PersistentUtils.ReadBool(reader);

            m_persistentEquippable.m_talkingItemGuid = PersistentUtils.ReadGuid(reader);

            m_persistentEquippable.m_equippedOwnerGuid = PersistentUtils.ReadGuid(reader);
            // Last field of this layout.
            m_persistentEquippable.DurabilityDamage = PersistentUtils.ReadFloat(reader);
        }

        /// <summary>
        /// Identical layout to version 5; the two stay separate cases, and PostLoad treats a
        /// version 4 load as below 5, so starting mods are attached when no mods were read.
        /// </summary>
        private void LoadVersion4(BinaryReader reader)
        {
            // Versioning is taken care of outside this class.
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);

            // Clear gives the fields this layout shares with later ones a known start before they
            // are overwritten.
            m_persistentEquippable.Clear();


            // Attached item mods

            var itemModCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < itemModCount; i++)
            {
                var modVersion = PersistentUtils.ReadInt(reader);
                var modType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                var newMod = Activator.CreateInstance(modType) as ItemMod;
                newMod.Load(reader, modVersion);
                m_persistentEquippable.AttachedItemMods.Add(newMod);
            }

            // Grimoire data
            bool hasGrimoire = PersistentUtils.ReadBool(reader);
            if (hasGrimoire)
            {
                var grimoireVersion = PersistentUtils.ReadInt(reader);
                var grimoireType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Grimoire = Activator.CreateInstance(grimoireType) as Grimoire;
                m_persistentEquippable.Grimoire.Load(reader, grimoireVersion);
            }

            // Soulbind data
            bool hasSoulbind = PersistentUtils.ReadBool(reader);
            if (hasSoulbind)
            {
                var soulbindVersion = PersistentUtils.ReadInt(reader);
                var soulbindType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Soulbind = Activator.CreateInstance(soulbindType) as Soulbind;
                m_persistentEquippable.Soulbind.Load(reader, soulbindVersion);
            }

            m_persistentEquippable.NeverDropAsLoot = PersistentUtils.ReadBool(reader);

            var alternativeDataGuid = PersistentUtils.ReadGuid(reader);
            m_persistentEquippable.LootDropAlternativeData = ResourceManager.GetGameDataObject(alternativeDataGuid) as EquippableGameData;
            if (m_persistentEquippable.LootDropAlternativeData == null)
            {
                m_persistentEquippable.LootDropAlternativeData = EquippableGameData.Empty;
            }

            m_persistentEquippable.IsGrantingProficiencyAbility = PersistentUtils.ReadBool(reader);

            m_persistentEquippable.m_talkingItemGuid = PersistentUtils.ReadGuid(reader);

            m_persistentEquippable.m_equippedOwnerGuid = PersistentUtils.ReadGuid(reader);
            m_persistentEquippable.DurabilityDamage = PersistentUtils.ReadFloat(reader);
        }

        /// <summary>
        /// Stops after the owner guid; DurabilityDamage and OverrideAttackSummonItem keep the
        /// values Clear set, so items loaded from this layout start with no wear.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            // Versioning is taken care of outside this class.
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);

            m_persistentEquippable.Clear();


            // Attached item mods

            var itemModCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < itemModCount; i++)
            {
                var modVersion = PersistentUtils.ReadInt(reader);
                var modType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                var newMod = Activator.CreateInstance(modType) as ItemMod;
                newMod.Load(reader, modVersion);
                m_persistentEquippable.AttachedItemMods.Add(newMod);
            }

            // Grimoire data
            bool hasGrimoire = PersistentUtils.ReadBool(reader);
            if (hasGrimoire)
            {
                var grimoireVersion = PersistentUtils.ReadInt(reader);
                var grimoireType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Grimoire = Activator.CreateInstance(grimoireType) as Grimoire;
                m_persistentEquippable.Grimoire.Load(reader, grimoireVersion);
            }

            // Soulbind data
            bool hasSoulbind = PersistentUtils.ReadBool(reader);
            if (hasSoulbind)
            {
                var soulbindVersion = PersistentUtils.ReadInt(reader);
                var soulbindType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Soulbind = Activator.CreateInstance(soulbindType) as Soulbind;
                m_persistentEquippable.Soulbind.Load(reader, soulbindVersion);
            }

            m_persistentEquippable.NeverDropAsLoot = PersistentUtils.ReadBool(reader);

            var alternativeDataGuid = PersistentUtils.ReadGuid(reader);
            m_persistentEquippable.LootDropAlternativeData = ResourceManager.GetGameDataObject(alternativeDataGuid) as EquippableGameData;
            if (m_persistentEquippable.LootDropAlternativeData == null)
            {
                m_persistentEquippable.LootDropAlternativeData = EquippableGameData.Empty;
            }

            m_persistentEquippable.IsGrantingProficiencyAbility = PersistentUtils.ReadBool(reader);

            m_persistentEquippable.m_talkingItemGuid = PersistentUtils.ReadGuid(reader);

            // Last field of this layout.
            m_persistentEquippable.m_equippedOwnerGuid = PersistentUtils.ReadGuid(reader);
        }

        /// <summary>
        /// Like version 3, but with an optional AttackSummon block between the proficiency flag and
        /// the talking-item guid.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            // Versioning is taken care of outside this class.
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);

            m_persistentEquippable.Clear();


            // Attached item mods

            var itemModCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < itemModCount; i++)
            {
                var modVersion = PersistentUtils.ReadInt(reader);
                var modType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                var newMod = Activator.CreateInstance(modType) as ItemMod;
                newMod.Load(reader, modVersion);
                m_persistentEquippable.AttachedItemMods.Add(newMod);
            }

            // Grimoire data
            bool hasGrimoire = PersistentUtils.ReadBool(reader);
            if (hasGrimoire)
            {
                var grimoireVersion = PersistentUtils.ReadInt(reader);
                var grimoireType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Grimoire = Activator.CreateInstance(grimoireType) as Grimoire;
                m_persistentEquippable.Grimoire.Load(reader, grimoireVersion);
            }

            // Soulbind data
            bool hasSoulbind = PersistentUtils.ReadBool(reader);
            if (hasSoulbind)
            {
                var soulbindVersion = PersistentUtils.ReadInt(reader);
                var soulbindType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Soulbind = Activator.CreateInstance(soulbindType) as Soulbind;
                m_persistentEquippable.Soulbind.Load(reader, soulbindVersion);
            }

            m_persistentEquippable.NeverDropAsLoot = PersistentUtils.ReadBool(reader);

            var alternativeDataGuid = PersistentUtils.ReadGuid(reader);
            m_persistentEquippable.LootDropAlternativeData = ResourceManager.GetGameDataObject(alternativeDataGuid) as EquippableGameData;
            if (m_persistentEquippable.LootDropAlternativeData == null)
            {
                m_persistentEquippable.LootDropAlternativeData = EquippableGameData.Empty;
            }

            m_persistentEquippable.IsGrantingProficiencyAbility = PersistentUtils.ReadBool(reader);

            // The summon block is read in full so the reader lands on the talking-item guid; the
            // loaded AttackSummon is a local that is dropped, so nothing from it reaches this
            // item.
            bool hasSummon = PersistentUtils.ReadBool(reader);
            if (hasSummon)
            {
                var summonVersion = PersistentUtils.ReadInt(reader);
                // The type guid is read and ignored; the block is always loaded as AttackSummon.
                PersistentUtils.ReadGuid(reader);
                var newSummon = new AttackSummon();
                newSummon.Load(reader, summonVersion);
            }

            // Talking-item guid follows the summon block in this layout.
            m_persistentEquippable.m_talkingItemGuid = PersistentUtils.ReadGuid(reader);

            m_persistentEquippable.m_equippedOwnerGuid = PersistentUtils.ReadGuid(reader);
        }

        /// <summary>
        /// Same as version 2 minus the trailing owner guid, so m_equippedOwnerGuid keeps the value
        /// Clear assigned.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            // Versioning is taken care of outside this class.
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);

            m_persistentEquippable.Clear();


            // Attached item mods

            var itemModCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < itemModCount; i++)
            {
                var modVersion = PersistentUtils.ReadInt(reader);
                var modType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                var newMod = Activator.CreateInstance(modType) as ItemMod;
                newMod.Load(reader, modVersion);
                m_persistentEquippable.AttachedItemMods.Add(newMod);
            }

            // Grimoire data
            bool hasGrimoire = PersistentUtils.ReadBool(reader);
            if (hasGrimoire)
            {
                var grimoireVersion = PersistentUtils.ReadInt(reader);
                var grimoireType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Grimoire = Activator.CreateInstance(grimoireType) as Grimoire;
                m_persistentEquippable.Grimoire.Load(reader, grimoireVersion);
            }

            // Soulbind data
            bool hasSoulbind = PersistentUtils.ReadBool(reader);
            if (hasSoulbind)
            {
                var soulbindVersion = PersistentUtils.ReadInt(reader);
                var soulbindType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                m_persistentEquippable.Soulbind = Activator.CreateInstance(soulbindType) as Soulbind;
                m_persistentEquippable.Soulbind.Load(reader, soulbindVersion);
            }

            m_persistentEquippable.NeverDropAsLoot = PersistentUtils.ReadBool(reader);

            var alternativeDataGuid = PersistentUtils.ReadGuid(reader);
            m_persistentEquippable.LootDropAlternativeData = ResourceManager.GetGameDataObject(alternativeDataGuid) as EquippableGameData;
            if (m_persistentEquippable.LootDropAlternativeData == null)
            {
                m_persistentEquippable.LootDropAlternativeData = EquippableGameData.Empty;
            }

            m_persistentEquippable.IsGrantingProficiencyAbility = PersistentUtils.ReadBool(reader);

            // Skipped in the same way as in version 2, only to keep the reader aligned.
            bool hasSummon = PersistentUtils.ReadBool(reader);
            if (hasSummon)
            {
                var summonVersion = PersistentUtils.ReadInt(reader);
                PersistentUtils.ReadGuid(reader);
                var newSummon = new AttackSummon();
                newSummon.Load(reader, summonVersion);
            }

            m_persistentEquippable.m_talkingItemGuid = PersistentUtils.ReadGuid(reader);
        }

        //
        // Non persistent
        //

        // Static

        public static bool IsWeapon(EquipmentSlot slot)
        {
            // True for PrimaryWeapon, PrimaryWeapon2, SecondaryWeapon or SecondaryWeapon2; every
            // other slot, including props, is not a weapon slot here.
            return (IsPrimaryWeapon(slot) || IsSecondaryWeapon(slot));
        }

        public static bool IsPrimaryWeapon(EquipmentSlot slot)
        {
            // Groups both primary slots; IsFakeSlot separates PrimaryWeapon2 from PrimaryWeapon.
            return (slot == EquipmentSlot.PrimaryWeapon || slot == EquipmentSlot.PrimaryWeapon2);
        }

        public static bool IsSecondaryWeapon(EquipmentSlot slot)
        {
            // Groups both secondary slots, mirroring IsPrimaryWeapon.
            return (slot == EquipmentSlot.SecondaryWeapon || slot == EquipmentSlot.SecondaryWeapon2);
        }

        public static bool IsFakeSlot(EquipmentSlot slot)
        {
            // For these slots Equip still subscribes to damage, sets owner, location and sheathing
            // and fires OnItemEquipped, but skips the soulbind, talking item and grimoire notices,
            // the shield stance, effects, pet and renderer; UnEquip likewise skips its matching
            // teardown and only clears the owner and fires the event.
            return (slot == EquipmentSlot.PrimaryWeapon2 || slot == EquipmentSlot.SecondaryWeapon2);
        }

        /// <summary>
        /// Returns the underlying equippable gamedata. This is a shortcut to
        /// casting the ItemGameData to EquippableGameData.
        /// </summary>
        public EquippableGameData EquippableGameData
        {
            // A direct cast, so it throws InvalidCastException when ItemData is another kind of
            // game data; Initialize reallocates such items before base initialization.
            get { return (EquippableGameData)ItemData; }
        }

        /// <summary>
        /// The equipment slot that is permitted to be equipped
        /// </summary>
        public PermittedEquipmentSlot PermittedEquipmentSlot
        {
            // The slot checks in this class, such as CanUseSlot, CanEquipPrimaryWeapon,
            // IsTwoHanded, GetPreferredSlot and the pet handling, all read this data value.
            get { return EquippableGameData.EquipmentSlot; }
        }

        public Game.GameData.AppearancePiece Appearance
        {
            get { return EquippableGameData.AppearancePiece; }
        }

        /// <summary>
        /// Obtained from ItemData (EquippableGameData)
        /// </summary>
        public Boolean CannotUnequip
        {
            get { return EquippableGameData.CannotUnequip; }
        }

        /// <summary>
        /// Whether only the player character may equip this item.
        /// Obtained from ItemData (EquippableGameData)
        /// </summary>
        public Boolean RestrictedToPlayer
        {
            get { return EquippableGameData.RestrictedToPlayer; }
        }

        public WeaponType EquipmentType
        {
            get { return EquippableGameData.EquipmentType; }
        }

        /// <summary>
        /// Set by FirstTimeInitialize when the data has a TalkingItemComponent, or by PostLoad from
        /// the saved object id; only that id is saved, through PreSave.
        /// </summary>
        public TalkingItem TalkingItem
        {
            get;
            set;
        }

        public bool IsImplement
        {
            // Only Wand, Rod and Sceptre count; any other weapon type, or WeaponType.None, is not
            // an implement.
            get { return (EquipmentType == WeaponType.Wand || EquipmentType == WeaponType.Rod || EquipmentType == WeaponType.Sceptre); }
        }

        // For weapons and shields
        public bool CanEquipPrimaryWeapon()
        {
            // Two-handed items, BothPrimaryAndSecondary, qualify for the primary slot;
            // CanEquipSecondaryWeapon below returns false for them.
            return (PermittedEquipmentSlot == PermittedEquipmentSlot.AnyWeapon ||
                     PermittedEquipmentSlot == PermittedEquipmentSlot.PrimaryWeaponOnly ||
                     PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary);
        }

        // For weapons and shields
        public bool CanEquipSecondaryWeapon()
        {
            // Only AnyWeapon and SecondaryWeaponOnly qualify, so PrimaryWeaponOnly and two-handed
            // items are refused.
            return (PermittedEquipmentSlot == PermittedEquipmentSlot.AnyWeapon ||
                     PermittedEquipmentSlot == PermittedEquipmentSlot.SecondaryWeaponOnly);
        }

        public ItemVisualEffect[] OnEquipVisualEffects
        {
            get { return EquippableGameData.OnEquipVisualEffects; }
        }

        // Owner properties

        public GameObject EquippedOwner
        {
            // The setter below is private; Equip, UnEquip and PostLoad change the owner through
            // it.
            get { return m_equippedOwner; }
            private set
            {
                // Stored first so everything below, including a summon allocated on first read,
                // sees the new owner.
                m_equippedOwner = value;
                // OwnerEquipment is re-derived on every owner change, which EquippedSlot,
                // IsSheathed and AddDurabilityDamage rely on.
                OwnerEquipment = ComponentUtils.GetComponent<Equipment>(m_equippedOwner);
                if (Attack != null)
                {
                    Attack.Owner = m_equippedOwner;
                }
                // Reading AttackSummon runs its lazy getter, so assigning an owner can allocate
                // the summon attack when the data or the override defines one.
                if (AttackSummon != null)
                {
                    AttackSummon.Owner = m_equippedOwner;
                }
            }
        }

        //
        // interface IStatusEffectContextChildSource
        //
        public IList<IStatusEffectContextSource> GetChildStatusEffectSources(IList<IStatusEffectContextSource> buffer)
        {
            // Appends the attached mods to the caller's buffer and returns that same buffer, so
            // one list can gather sources from several objects.
            buffer.AddRange(AttachedItemMods);
            return buffer;
        }

        public override GameObject GetStatusEffectOriginGameObjectOwner()
        {
            // Effects originating from this item are attributed to its current wearer, or null
            // when unequipped.
            return EquippedOwner;
        }

        public Equipment OwnerEquipment
        {
            get;
            private set;
        }

        public EquipmentSlot EquippedSlot
        {
            // Asks the owner's Equipment where this instance sits; with no owner equipment it
            // reports None, which CanUseSlot rejects and EquipmentSlotToAbilityType maps to
            // AbilitySource.Equipment.
            get { return (OwnerEquipment != null) ? OwnerEquipment.CurrentItems.GetSlot(this) : EquipmentSlot.None; }
        }

        public ItemRenderer ItemRenderer
        {
            get { return m_itemRenderer; }
        }

        public Boolean IsSummoned
        {
            // Depends only on whether a summoning effect instance is held; this class reads and
            // exposes SummoningEffect but never assigns it.
            get { return (SummoningEffect != null); }
        }

        public StatusEffectInstance SummoningEffect
        {
            get { return m_summoningEffect; }
            set { m_summoningEffect = value; }
        }

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        /// <param name="gender">The gender of the item name to return.</param>
        public override string GetName(Gender gender)
        {
            // Only a grimoire whose base name contains the {0} placeholder gets the grimoire's
            // original owner name substituted through the Format extension; every other name is
            // returned unchanged.
            var baseName = base.GetName(gender);
            if (IsGrimoire)
            {
                if (baseName.Contains("{0}"))
                {
                    baseName = baseName.Format(this.Grimoire.OriginalOwnerName);
                }
            }

            return baseName;
        }

        /// <summary>
        /// m_itemModsValue is both a cache and a dirty flag: a negative value means stale, so mod
        /// values are summed once through ItemModManager.GetModValue and reused until a mod is
        /// attached or destroyed. The sum is added to the base value and clamped at 0; for example
        /// base 100 with mods worth 50 and -200 gives -50, returned as 0.
        /// </summary>
        public override OnyxInt GetSingleItemValue()
        {
            if (m_itemModsValue < 0)
            {
                m_itemModsValue = 0;
                if (AttachedItemMods != null)
                {
                    for (int i = 0, count = AttachedItemMods.Count; i < count; ++i)
                    {
                        // IsTwoHanded is passed along, so the same mod can be valued differently
                        // on a two-handed item.
                        m_itemModsValue += ItemModManager.GetModValue(AttachedItemMods[i], IsTwoHanded);
                    }
                }
            }

            return OnyxInt.Max(0, base.GetSingleItemValue() + m_itemModsValue);
        }

        public Boolean IsTwoHanded
        {
            // Only BothPrimaryAndSecondary counts as two-handed; AnyWeapon items are not.
            get { return (PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary); }
        }

        public Boolean IsGrimoire
        {
            get { return (Grimoire != null); }
        }

        /// <summary>
        /// Returns null here; subclasses override it, and the EquippedOwner setter and
        /// GetStatBlockEffects use it only when non-null.
        /// </summary>
        public virtual AttackBase Attack
        {
            get { return null; }
        }

        public AttackSummon AttackSummon
        {
            // Built lazily on first read: the override item's summon wins, then the item's own
            // data; when neither defines one the field stays null and the lookup repeats on every
            // later read.
            get
            {
                if (m_attackSummon == null)
                {
                    if (!DataObject.IsNullOrEmpty(OverrideAttackSummonItem.AttackSummon))
                    {
                        // The owner at allocation time is passed in; later owner changes reach the
                        // summon through the EquippedOwner setter.
                        m_attackSummon = (AttackSummon)AttackManager.AllocateAttack(OverrideAttackSummonItem.AttackSummon, EquippedOwner);
                    }
                    else if (!DataObject.IsNullOrEmpty(EquippableGameData.AttackSummon))
                    {
                        m_attackSummon = (AttackSummon)AttackManager.AllocateAttack(EquippableGameData.AttackSummon, EquippedOwner);
                    }
                    if (m_attackSummon != null)
                    {
                        // Marks this equippable as the summon attack's origin.
                        m_attackSummon.Origin = this;
                    }
                }
                return m_attackSummon;
            }
        }

        /// <summary>
        /// Equip sets this to true so a newly equipped item starts sheathed.
        /// </summary>
        public Boolean IsSheathed
        {
            get { return m_isSheathed; }
            set
            {
                // Data that forbids sheathing makes every assignment a no-op, leaving the current
                // state as it is.
                if (EquippableGameData.CannotSheathe)
                {
                    return;
                }
                // The Unity object check skips this test when there is no owner equipment, so an
                // unequipped item can still change state.
                if (OwnerEquipment && !OwnerEquipment.CanSheathe)
                {
                    return;
                }
                Boolean oldState = m_isSheathed;
                m_isSheathed = value;
                // Only a real change of state with a live renderer reattaches the model to the
                // owner's current slot, avoiding needless reattachment when the value repeats.
                if (m_isSheathed != oldState && m_itemRenderer != null)
                {
                    // re-attach
                    m_itemRenderer.AttachToSlot(EquippedOwner, EquippedSlot, false);
                }
            }
        }

        /// <summary>
        /// Note that this is only called the first time an equippable is initialized.
        /// </summary>
        public override void FirstTimeInitialize(Boolean mirrored)
        {
            // Starting mods from data are attached with DoNotUnstack, straight onto this instance.
            // When mirrored is true the grimoire, soulbind and talking item are not created; the
            // loot-drop alternative and base initialization run either way, base last.
            AttachStartingMods();

            if (!mirrored)
            {
                // GRIMOIRE COMPONENTS
                GrimoireComponent grimoireComponent = ItemData.GetComponent<GrimoireComponent>();
                // A grimoire is created only when none exists yet, so a second call does not
                // replace one already initialized.
                if (grimoireComponent != null && Grimoire == null)
                {
                    Grimoire = new Grimoire();
                    Grimoire.Initialize(this, ItemData);
                }

                // SOULBIND COMPONENT
                SoulbindComponent soulbindComponent = ItemData.GetComponent<SoulbindComponent>();
                // Same guard for the soulbind, which is initialized from the component found on
                // the data.
                if (soulbindComponent != null && Soulbind == null)
                {
                    Soulbind = new Soulbind();
                    Soulbind.Initialize(this, soulbindComponent);
                }

                // TALKING ITEM COMPONENT
                TalkingItemComponent talkingItemComponent = ItemData.GetComponent<TalkingItemComponent>();
                if (talkingItemComponent != null)
                {
                    // Registers this item with the TalkingItemManager and keeps the handle it
                    // returns.
                    TalkingItem = TalkingItemManager.Instance.AddTalkingItem(this, talkingItemComponent);
                }
            }

            // Alternative loot drops
            InitializeLootDropAlternative();

            // Starting mods, etc
            base.FirstTimeInitialize(mirrored);
        }

        /// <summary>
        /// Items whose data is not EquippableGameData log a warning, are reallocated, and skip base
        /// initialization entirely because of the early return.
        /// </summary>
        public override void Initialize()
        {
            if (ItemData is EquippableGameData == false)
            {
                Debug.LogWarning("Equippable '" + ItemData.DebugName + "' does not have Equippable gamedata. Reallocating.");
                Reallocate();
                return;
            }

            base.Initialize();
        }

        /// <summary>
        /// Order: mods are destroyed first (removing equip effects while an owner is still set),
        /// then the renderer, soulbind, talking item and any active pet, and base.Destroy last.
        /// </summary>
        public override void Destroy()
        {
            // enchants
            DestroyAllItemMods();

            // Rendering.
            DestroyRenderer();

            // Soulbind
            if (Soulbind != null)
            {
                Soulbind.Destroy();
            }

            // Talking Item
            if (TalkingItem != null && (bool)TalkingItemManager.Instance)
            {
                // Runs only while the manager instance still exists and converts to true, so
                // destroying items during teardown does not reach a destroyed manager.
                TalkingItemManager.Instance.DestroyTalkingItem(this);
            }

            // Runs before base.Destroy; it does nothing unless the item is still owned and is a
            // pet-slot item with active summons.
            TryUnsummonPet();

            base.Destroy();
        }

        /// <summary>
        /// Virtual clone
        /// Oddly need this one to make sure the Equippable prefab still shows
        /// up in the ForgeSelectableInventory after forging and then saving
        /// and loading via Colossum.
        /// </summary>
        public override Item Clone()
        {
            Item newItem = base.Clone();
            Equippable newEquippable = newItem as Equippable;
            if (newEquippable == null)
            {
                // When base.Clone produced some other Item type, it is returned without the
                // equippable-specific copying below.
                return newItem;
            }

            // Only the loot-drop flag, alternative data and mods are copied here; grimoire,
            // soulbind, durability and proficiency state are not touched by this method.
            newEquippable.NeverDropAsLoot = NeverDropAsLoot;
            newEquippable.LootDropAlternativeData = LootDropAlternativeData;

            // iterate thru item mods and attach
            newEquippable.DestroyAllItemMods();
            // The clone's mods are destroyed and re-attached from each source mod's data, so the
            // clone gets fresh mod instances of the same data in the same order, through
            // AttachItemMod's default unstack behaviour.
            for (int i = 0; i < AttachedItemMods.Count; i++)
            {
                newEquippable.AttachItemMod(AttachedItemMods[i].ItemModData);
            }

            return newEquippable;
        }

        /// <summary>
        /// Returns true only when both are equippables with the same loot-drop settings, exact
        /// durability, equal base data and matching mods, and neither has a grimoire, soulbind or
        /// active proficiency grant.
        /// </summary>
        public override Boolean HasSameUniqueData(Item other)
        {
            Equippable otherAsEquippable = other as Equippable;
            if (otherAsEquippable == null)
            {
                return false;
            }
            // Cheap per-field checks run before base.HasSameUniqueData and the mod comparison.
            if (this.NeverDropAsLoot != otherAsEquippable.NeverDropAsLoot)
            {
                return false;
            }
            if (this.LootDropAlternativeData != otherAsEquippable.LootDropAlternativeData)
            {
                return false;
            }
            // Durability must match exactly; for example 2 and 2.5 hits make the items differ.
            if (!(this.DurabilityDamage == otherAsEquippable.DurabilityDamage))
            {
                return false;
            }
            if (!base.HasSameUniqueData(other))
            {
                return false;
            }

            // Checked only on this instance; while it grants a proficiency ability the answer is
            // false whatever the other item holds.
            if (this.IsGrantingProficiencyAbility)
            {
                // Can't determine if clone has same ability at this level
                return false;
            }

            // Either side having a soulbind makes the items differ, even against an identical
            // copy.
            if (otherAsEquippable.Soulbind != null || this.Soulbind != null)
            {
                // Soulbind cannot match
                return false;
            }

            if (otherAsEquippable.Grimoire != null || this.Grimoire != null)
            {
                // Grimoire cannot match
                return false;
            }
            if (!HasSameItemModsAs(otherAsEquippable))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts must match and every mod here must be matched by HasItemMod on the other item,
        /// which ignores order, so mods [A, B] and [B, A] compare equal.
        /// </summary>
        public Boolean HasSameItemModsAs(Equippable other)
        {
            if (other.AttachedItemMods.Count != this.AttachedItemMods.Count)
            {
                return false;
            }

            for (int i = 0; i < this.AttachedItemMods.Count; i++)
            {
                if (!other.HasItemMod(this.AttachedItemMods[i].ItemModData))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Return true if the piece does NOT have the Item Mod
        /// </summary>
        public Boolean NotHasItemMod(ItemModGameData modData)
        {
            // Negation of HasItemMod for callers that need the inverse as a single call.
            return !HasItemMod(modData);
        }

        /// <summary>
        /// Return true if the piece has the Item Mod
        /// </summary>
        public Boolean HasItemMod(ItemModGameData modData)
        {
            // Returns at the first mod whose IsInstanceOf accepts modData; an empty list gives
            // false.
            for (int i = 0, count = AttachedItemMods.Count; i < count; ++i)
            {
                if (AttachedItemMods[i].IsInstanceOf(modData))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches by the enchant category on each mod's data rather than by the mod data itself.
        /// </summary>
        public Boolean HasItemMod(EnchantCategory category)
        {
            for (int i = 0; i < AttachedItemMods.Count; ++i)
            {
                if (AttachedItemMods[i].ItemModData.EnchantCategory == category)
                {
                    return true;
                }
            }
            return false;
        }

        public Boolean HasItemMods()
        {
            // Null-safe: a null list and an empty list both report no mods.
            return ((AttachedItemMods != null) && (AttachedItemMods.Count > 0));
        }

        /// <summary>
        /// True when the equippable data reports applicable enchantments for this item; otherwise
        /// the base class decides.
        /// </summary>
        public override Boolean IsPlayerEnchantableItem()
        {
            if (EquippableGameData.HasApplicableEnchantments(this) == true)
            {
                return true;
            }
            return base.IsPlayerEnchantableItem();
        }

        /// <summary>
        /// EnchantCategory.None acts as a wildcard that tries every applicable recipe; any other
        /// category limits the search to recipes of that category. When no recipe qualifies the
        /// base class can still report an enchant.
        /// </summary>
        public override Boolean HasEnchantAvailable(EnchantCategory category)
        {
            if (!CanEnchantItem())
            {
                return false;
            }

            foreach (var recipe in EquippableGameData.ApplicableRecipes)
            {
                if (category != EnchantCategory.None && recipe.Category.Category != category)
                {
                    continue;
                }
                // A recipe counts when CanCreate accepts this item with CraftingLocation.None.
                if (recipe.CanCreate(this, CraftingLocation.None))
                {
                    return true;
                }
            }
            return base.HasEnchantAvailable(category);
        }

        /// <summary>
        /// Items that cannot be enchanted right now count as fully enchanted; otherwise any recipe
        /// that CanCreateModPartial accepts means something can still be added.
        /// </summary>
        public override Boolean IsFullyEnchanted()
        {
            if (!CanEnchantItem())
            {
                return true;
            }

            foreach (var recipe in EquippableGameData.ApplicableRecipes)
            {
                if (recipe.CanCreateModPartial(this) == true)
                {
                    return false;
                }
            }
            return base.IsFullyEnchanted();
        }

        /// <summary>
        /// Unlike the two methods above, this skips CanEnchantItem and checks recipe visibility at
        /// the given location only.
        /// </summary>
        public bool HasVisibleEnchantRecipe(CraftingLocation location)
        {
            foreach (var recipe in EquippableGameData.ApplicableRecipes)
            {
                if (recipe.IsVisible(location, this))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs an enchantable item; when equipped, a character with locked equipment or a locked
        /// slot for this item blocks enchanting. Unequipped items skip the lock checks.
        /// </summary>
        public override Boolean CanEnchantItem()
        {
            if (!IsPlayerEnchantableItem())
            {
                return false;
            }
            if (EquippedOwner)
            {
                CharacterStats stats = EquippedOwner.GetComponent<CharacterStats>();
                if (stats)
                {
                    if (stats.IsEquipmentLocked)
                    {
                        return false;
                    }
                    // The Equipment is taken from the stats' own object and asked about this
                    // item's current slot.
                    Equipment equipment = stats.GetComponent<Equipment>();
                    if (equipment && equipment.IsSlotLocked(EquippedSlot))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // Display properties overrides.
        protected override String IconSmallTexture
        {
            get
            {
                // Soulbind can supply an override icon
                if (Soulbind != null)
                {
                    String newIcon = Soulbind.GetSmallIconOverride();
                    if (!String.IsNullOrEmpty(newIcon))
                    {
                        // The soulbind path is cut to the file name without extension, so an
                        // override of icons/blade_small.png becomes blade_small.
                        return Path.GetFileNameWithoutExtension(newIcon);
                    }
                }
                return base.IconSmallTexture;
            }
        }

        // Display properties overrides.
        public override Texture IconLargeTexture
        {
            get
            {
                // Soulbind can supply an override icon
                if (Soulbind != null)
                {
                    String newIcon = Soulbind.GetLargeIconOverride();
                    if (!String.IsNullOrEmpty(newIcon))
                    {
                        // Unlike the small icon, the full override string is handed to the icon
                        // manager unchanged.
                        Texture texture = ItemGameData.IconManager.GetIcon(newIcon);
                        return texture;
                    }
                }
                return base.IconLargeTexture;
            }
        }

        /// <summary>
        /// Builds the visual for the equipped owner: a paperdoll override prefab, or the item
        /// renderer prefab with a model chosen from appearance data, then initializes its
        /// ItemRenderer. Returns false when a renderer already exists, no skeleton is found, or
        /// ItemRenderer.Initialize fails; returns true when neither prefab name is set or the
        /// object has no ItemRenderer.
        /// </summary>
        public virtual Boolean CreateRenderer()
        {
            // A live render object means a renderer exists; DestroyRenderer must run before
            // another can be created.
            if (m_renderObject != null)
            {
                // Equippable shouldn't be pulled out while it still has a renderer
                return false;
            }

            // Find the skeleton at which to attach.
            Transform skeletonTransform = EquippedOwner.FindSkeletonTransform();
            if (skeletonTransform == null)
            {
                return false;
            }

            Boolean isPaperdoll = Paperdoll.IsObjectPaperdoll(EquippedOwner);

            Dictionary<EffectMeshType, String>  vfxMeshes = null;
            VisualEffectModifiersGameData       vfxModifiers = VisualEffectModifiersGameData.Empty;
            // Used only when data names an override and the owner is a paperdoll; in that case no
            // model, VFX meshes or modifiers are prepared, so the renderer gets null meshes and
            // the Empty modifiers.
            if (!String.IsNullOrEmpty(EquippableGameData.PaperdollOverrideRenderer) && Paperdoll.IsObjectPaperdoll(EquippedOwner))
            {
                m_renderObject = ResourceManager.LoadAsset(EquippableGameData.PaperdollOverrideRenderer, AssetBundleHint.Characters, true, RootObjectContainer.ContainerType.Temporary) as GameObject;
            }
            else if (!String.IsNullOrEmpty(EquippableGameData.ItemRendererPrefab))
            {
                // The prefab loaded here is the container; the visible model is loaded separately
                // below and parented under it.
                m_renderObject = ResourceManager.LoadAsset(EquippableGameData.ItemRendererPrefab, AssetBundleHint.Items, true, RootObjectContainer.ContainerType.Temporary) as GameObject;

                // Now find the final part of the resource - the actual model to be equipped.
                // HACK: Assume neuter default availability for this item
                String modelName = EquippableGameData.ItemModel;

                // Get the visual data and assign a more targeted model to it, if possible.
                AppearancePiece appearancePiece = new AppearancePiece(EquippableGameData.AppearancePiece, AppearancePieceType.None);
                // Without model visual data the model name stays ItemModel and no VFX meshes or
                // modifiers are set.
                if (appearancePiece != null && appearancePiece.modelVisualData != null)
                {
                    // Always asks for the neuter variant, with the paperdoll flag selecting
                    // between paperdoll and world models.
                    modelName = appearancePiece.modelVisualData.GetModel(Gender.Neuter, isPaperdoll);
                    vfxMeshes = appearancePiece.modelVisualData.GetVFXSubMeshes(Gender.Neuter, isPaperdoll);
                    if (appearancePiece.modelVisualData.VFXModifiers != null)
                    {
                        vfxModifiers = appearancePiece.modelVisualData.VFXModifiers.Data;
                    }
                }

                // Checked after the appearance data, so a soulbind model override takes precedence
                // over both ItemModel and the appearance model.
                if (this.Soulbind != null)
                {
                    String soulbindModelOverride = this.Soulbind.GetModelOverride();
                    if (!String.IsNullOrEmpty(soulbindModelOverride))
                    {
                        modelName = soulbindModelOverride;
                    }
                }

                // Load the prefab
                if (!String.IsNullOrEmpty(modelName))
                {
                    // A failed load logs an error below and leaves the container without a model,
                    // but creation carries on.
                    GameObject prefab = ResourceManager.LoadAsset(modelName, AssetBundleHint.Items, true, RootObjectContainer.ContainerType.Temporary) as GameObject;
                    if (prefab != null)
                    {
                        // If there was a mesh visiblility override, apply it.
                        if (appearancePiece.modelVisualData != null)
                        {
                            appearancePiece.modelVisualData.SetOverrideMaterialsForMesh(prefab, isPaperdoll);
                            appearancePiece.modelVisualData.HideMeshes(EquippedOwner, prefab, Gender.Neuter, isPaperdoll);

                            // Resize the equipment, based on the OverrideScale
                            if (appearancePiece.modelVisualData.OverrideScale != 0.0f)
                            {
                                // A zero OverrideScale keeps the prefab's own scale; any other
                                // value sets a uniform scale, so 1.5 gives (1.5, 1.5, 1.5).
                                prefab.transform.localScale = new Vector3(appearancePiece.modelVisualData.OverrideScale,
                                                                           appearancePiece.modelVisualData.OverrideScale,
                                                                           appearancePiece.modelVisualData.OverrideScale);
                            }
                        }

                        // Also, ensure it's on the dynamics layer
                        prefab.SetLayerRecursive(LayerUtility.FindLayerValue("Dynamics"));

                        // Parent the visual prefab to the ItemRenderer.
                        prefab.transform.parent = m_renderObject.transform;

                        // Steal the animator from the prefab (if it has it),
                        // and apply the animator controller specified in gamedata
                        Animator a = prefab.GetComponentInChildren<Animator>();
                        // The Animator goes on the render object, not the model: it gets the
                        // controller named in data and the model's avatar, and only when the model
                        // has an Animator and a controller is named.
                        if (a && !String.IsNullOrEmpty(EquippableGameData.AnimationController))
                        {
                            Animator animator = m_renderObject.GetOrAddComponent<Animator>();
                            if (animator != null)
                            {
                                var animRef = ResourceManager.LoadAsset(EquippableGameData.AnimationController, AssetBundleHint.Animation, false, RootObjectContainer.ContainerType.LocalScene);
                                RuntimeAnimatorController animCon = animRef as RuntimeAnimatorController;
                                if (animCon == null)
                                {
                                    Debug.LogError("Could not find item animator controller " + EquippableGameData.AnimationController);
                                }
                                // Assigned even when loading failed, after logging, which leaves
                                // the animator with a null controller.
                                animator.runtimeAnimatorController = animCon;
                                animator.avatar = a.avatar;
                            }
                        }

                        // DontSave keeps the runtime-built model out of scene saving.
                        prefab.gameObject.hideFlags = HideFlags.DontSave;
                    }
                    else
                    {
                        Debug.LogError("Could not find item model " + modelName);
                    }
                }
            }

            // Enable the renderer, and attempt to attach it to the skeleton.
            if (m_renderObject != null)
            {
                // Prefixed with the data's debug name so instances are identifiable in the
                // hierarchy.
                m_renderObject.name = ItemData.DebugName + "-" + m_renderObject.name;
                m_renderObject.hideFlags = HideFlags.DontSave;

                m_itemRenderer = m_renderObject.GetComponent<ItemRenderer>();
                if (m_itemRenderer != null)
                {
                    // Meshes and modifiers are handed over before Initialize so they are in place
                    // when the renderer sets itself up.
                    m_itemRenderer.SetVFXMeshes(vfxMeshes);
                    m_itemRenderer.SetVFXModifiers(vfxModifiers);

                    Boolean forceImmediateCreation = false;
                    Boolean created = m_itemRenderer.Initialize(this, forceImmediateCreation);
                    // On failure the render object is destroyed and false returned to the caller.
                    if (!created)
                    {
                        ResourceManager.DestroyGameObject(m_renderObject);
                    }
                    return created;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the ItemRenderer before destroying its object, then nulls both fields so
        /// CreateRenderer is allowed again.
        /// </summary>
        public virtual void DestroyRenderer()
        {
            if (m_itemRenderer != null)
            {
                m_itemRenderer.Clear();
            }
            if (m_renderObject != null)
            {
                ResourceManager.DestroyGameObject(m_renderObject);
                m_renderObject = null;
                m_itemRenderer = null;
            }
        }

        /// <summary>
        /// Reattaches the existing model to the owner's current slot; does nothing when no renderer
        /// exists.
        /// </summary>
        public virtual void RefreshRenderer()
        {
            if (m_itemRenderer != null)
            {
                m_itemRenderer.AttachToSlot(EquippedOwner, EquippedSlot, false);
            }
        }

        /// <summary>
        /// Blocked by the data's CannotUnequip flag or by any attached mod whose data CursesItem.
        /// </summary>
        public Boolean CanUnequip()
        {
            // Check GameData
            if (CannotUnequip)
            {
                return false;
            }
            // Check ItemMods
            for (int i = 0; i < AttachedItemMods.Count; ++i)
            {
                if (AttachedItemMods[i].ItemModData.CursesItem)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Explicitly assign starting mods of this class.
        /// </summary>
        void AttachStartingMods()
        {
            // Null or empty entries in the data list are reported on screen and skipped; the rest
            // attach with DoNotUnstack, so they go on this instance even when it is stacked.
            // Called from FirstTimeInitialize, ResetItemModsHelper and the PostLoad upgrade.
            if (EquippableGameData.ItemMods != null)
            {
                for (int i = 0; i < EquippableGameData.ItemMods.Count; ++i)
                {
                    if (DataObject.IsNullOrEmpty(EquippableGameData.ItemMods[i]))
                    {
                        UIDebug.LogOnScreenWarning("Equippable '" + EquippableGameData.DebugName + " has a null starting Item Mod.", UIDebug.Department.Design, 10);
                    }
                    else
                    {
                        AttachItemMod(EquippableGameData.ItemMods[i], UnstackBehavior.DoNotUnstack);
                    }
                }
            }
        }


        /// <summary>
        /// If ALL ItemMods that the object has have Charged == true, then set this
        /// object to listen for cooldown.
        /// </summary>
        void CheckForListeningForChargedUsage()
        {
            bool haveAll = true;
            foreach (ItemMod mod in AttachedItemMods)
            {
                if (mod.Charged == false)
                {
                    haveAll = false;
                }
            }
            if (AttachedItemMods.Count > 0)
            {
                if (haveAll == true)
                {
                    StartListeningForChargedUsage();
                }
            }
        }

        /// <summary>
        /// Sums the data Cost of each non-null mod; mods costing 3 and 5 give 8. This differs from
        /// GetSingleItemValue, which uses ItemModManager.GetModValue.
        /// </summary>
        public int GetTotalItemModValue()
        {
            int totalValue = 0;
            if (AttachedItemMods == null || AttachedItemMods.Count == 0)
            {
                return 0;
            }
            ItemMod mod = null;
            for (int i = 0; i < AttachedItemMods.Count; ++i)
            {
                mod = AttachedItemMods[i];
                if (mod == null)
                {
                    continue;
                }
                totalValue += mod.ItemModData.Cost;
            }
            return totalValue;
        }

        public bool NeedsItemModIndicator()
        {
            // True only when the total cost is positive, so mods whose costs add up to 0 or less
            // show no indicator.
            return GetTotalItemModValue() > 0;
        }

        /// <summary>
        /// Attach an item mod onto this object.
        /// This will cause the prefab to be loaded and instantiated,
        /// and apply any item mods it has (including potentially
        /// the original one.
        /// </summary>
        public Boolean AttachItemMod(ItemModGameData itemModData)
        {
            // Defaults to Unstack, so attaching to one item of a stack changes only that one.
            return AttachItemMod(itemModData, UnstackBehavior.Unstack);
        }

        /// <summary>
        /// Attach an item modthat can potentially be split from other items if
        /// passed over the unstack flag.
        /// </summary>
        public Boolean AttachItemMod(ItemModGameData itemModData, UnstackBehavior unstack)
        {
            // Null or empty mod data throws here, before any unstacking happens.
            if (DataObject.IsNullOrEmpty(itemModData))
            {
                throw new ArgumentNullOrEmptyException("itemModData");
            }

            Equippable targetEquippable = this;
            Boolean didUnstack = false;
            // On a stack larger than one the change goes to one split-off instance, which is then
            // handed to RestackInstance; for a single item or DoNotUnstack this instance changes
            // directly.
            if (unstack == UnstackBehavior.Unstack &&
                 StackSize > 1)
            {
                targetEquippable = (Equippable)UnstackInstance();
                didUnstack = true;
            }

            // When unstacking yields null nothing is attached and false is returned.
            if (targetEquippable != null)
            {
                Boolean res = targetEquippable.AttachItemModHelper(itemModData);
                if (didUnstack)
                {
                    RestackInstance(targetEquippable);
                }
                return res;
            }

            return false;
        }

        /// <summary>
        /// Attaches the given item mod, replacing any existing quality mod if it is a quality mod.
        /// </summary>
        private Boolean AttachItemModHelper(ItemModGameData itemModData)
        {
            // Only one quality mod is kept: attaching a quality mod first destroys every existing
            // one, scanning backwards so removals do not shift indices still to be visited.
            if (ItemModManager.IsModQualityMod(itemModData))
            {
                for (Int32 i = AttachedItemMods.Count - 1; i >= 0; i--)
                {
                    if (AttachedItemMods[i].IsQualityMod)
                    {
                        DestroyItemMod(AttachedItemMods[i]);
                    }
                }
            }

            // Allocate an instance of this itemMod
            ItemMod itemMod = ItemModManager.Allocate(itemModData);
            // The mod is initialized against this equippable before it joins the list.
            itemMod.Initialize(this);

            AttachedItemMods.Add(itemMod);

            // Notify class that its mods have changed.
            OnItemModsChanged.Trigger(this);
            // Marks the value cache stale so the next GetSingleItemValue sums the mods again.
            m_itemModsValue = -1;
            // An item has changed when you add a mod to it - its itemModsValue variable equals -1 and needs to be recalculated before using.

            // Apply equip effect if this is already equipped
            if (EquippedOwner)
            {
                // Already equipped items get the new mod's equip effects at once for the current
                // slot; otherwise they arrive with the next Equip.
                itemMod.ApplyEquipEffects(EquippedOwner, EquippedSlot, EquipmentSlotToAbilityType(EquippedSlot));
            }

            return true;
        }

        /// <summary>
        /// Destroys the first mod that uses the given modGroupData
        /// </summary>
        public Boolean DestroyFirstMod(ItemModGameData modData)
        {
            // Returns false without touching the stack when no mod matches; otherwise follows the
            // same unstack and restack pattern as AttachItemMod and returns true.
            if (!HasItemMod(modData))
            {
                return false;
            }

            Equippable targetEquippable = this;
            Boolean didUnstack = false;
            if (StackSize > 1)
            {
                targetEquippable = (Equippable)UnstackInstance();
                didUnstack = true;
            }

            if (targetEquippable != null)
            {
                targetEquippable.DestroyFirstModHelper(modData);
                if (didUnstack)
                {
                    RestackInstance(targetEquippable);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches by exact data reference and removes only the first such mod.
        /// </summary>
        void DestroyFirstModHelper(ItemModGameData modData)
        {
            for (int i = 0; i < AttachedItemMods.Count; ++i)
            {
                if (AttachedItemMods[i].ItemModData == modData)
                {
                    DestroyItemMod(AttachedItemMods[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Destroys all mods that use the given modData
        /// </summary>
        public Boolean DestroyItemMods(ItemModGameData modData)
        {
            // When no mod matches nothing happens; otherwise it always unstacks and restacks,
            // whatever the stack size, and returns true when unstacking succeeded.
            if (!HasItemMod(modData))
            {
                return false;
            }

            Equippable targetEquippable = (Equippable)UnstackInstance();
            if (targetEquippable != null)
            {
                targetEquippable.DestroyItemModsHelper(modData);
                RestackInstance(targetEquippable);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Scans backwards so every mod with this data is removed without skipping entries.
        /// </summary>
        void DestroyItemModsHelper(ItemModGameData modData)
        {
            for (int i = AttachedItemMods.Count - 1; i >= 0; --i)
            {
                if (AttachedItemMods[i].ItemModData == modData)
                {
                    DestroyItemMod(AttachedItemMods[i]);
                }
            }
        }

        /// <summary>
        /// Only mods actually in the list are processed; equip effects are removed from the owner
        /// before the mod is destroyed, then listeners are told and the value cache is marked
        /// stale.
        /// </summary>
        Boolean DestroyItemMod(ItemMod mod)
        {
            if (AttachedItemMods.Remove(mod))
            {
                if (EquippedOwner != null)
                {
                    mod.RemoveEquipEffects(EquippedOwner, this);
                }
                mod.Destroy();
                OnItemModsChanged.Trigger(this);
                m_itemModsValue = -1;
                // An item will have changed when you remove a mod from it - its ItemModsValue variable equals -1 and needs to be recalculated before being used.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts on this instance directly, without unstacking, removing every mod in the category
        /// from the end backwards.
        /// </summary>
        public void DestroyItemMods(EnchantCategory category)
        {
            for (Int32 i = AttachedItemMods.Count - 1; i >= 0; i--)
            {
                if (AttachedItemMods[i].ItemModData.EnchantCategory == category)
                {
                    DestroyItemMod(AttachedItemMods[i]);
                }
            }
        }

        /// <summary>
        /// Acts on this instance directly; backwards iteration keeps lower indices valid as each
        /// mod is removed.
        /// </summary>
        public void DestroyAllItemMods()
        {
            for (Int32 i = AttachedItemMods.Count - 1; i >= 0; i--)
            {
                DestroyItemMod(AttachedItemMods[i]);
            }
        }

        /// <summary>
        /// Replaces the current mods with the data's starting mods, on an unstacked instance when
        /// part of a stack.
        /// </summary>
        public Boolean ResetItemMods()
        {
            Equippable targetEquippable = this;
            Boolean didUnstack = false;
            if (StackSize > 1)
            {
                targetEquippable = (Equippable)UnstackInstance();
                didUnstack = true;
            }

            if (targetEquippable != null)
            {
                targetEquippable.ResetItemModsHelper();
                if (didUnstack)
                {
                    RestackInstance(targetEquippable);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every mod is destroyed before the starting mods are reattached.
        /// </summary>
        private void ResetItemModsHelper()
        {
            // Destroy all item mods
            for (Int32 i = AttachedItemMods.Count - 1; i >= 0; i--)
            {
                DestroyItemMod(AttachedItemMods[i]);
            }

            // Reattach starting mods.
            AttachStartingMods();
        }

        /// <summary>
        /// Returns true if equippable is permitted to be placed in the given slot
        /// </summary>
        public Boolean CanUseSlot(EquipmentSlot slot)
        {
            // Weapon slots follow the same rules as CanEquipPrimaryWeapon and
            // CanEquipSecondaryWeapon. For ring slots RingAnyHand accepts either hand; otherwise
            // the switch below requires the hand-specific permission, so RingLeftHand in RightRing
            // is false.
            if (slot == EquipmentSlot.PrimaryWeapon || slot == EquipmentSlot.PrimaryWeapon2)
            {
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.AnyWeapon ||
                         PermittedEquipmentSlot == PermittedEquipmentSlot.PrimaryWeaponOnly ||
                         PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary);
            }

            if (slot == EquipmentSlot.SecondaryWeapon || slot == EquipmentSlot.SecondaryWeapon2)
            {
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.AnyWeapon ||
                         PermittedEquipmentSlot == PermittedEquipmentSlot.SecondaryWeaponOnly);
            }

            if (slot == EquipmentSlot.LeftRing || slot == EquipmentSlot.RightRing)
            {
                if (PermittedEquipmentSlot == PermittedEquipmentSlot.RingAnyHand)
                {
                    return true;
                }
            }
            else if (slot == EquipmentSlot.PrimaryProp || slot == EquipmentSlot.SecondaryProp)
            {
                // Both prop slots accept only Prop items.
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Prop);
            }

            switch (slot)
            {
            case EquipmentSlot.Head:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Head);
            case EquipmentSlot.Neck:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Neck);
            case EquipmentSlot.Cape:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Cape);
            case EquipmentSlot.Armor:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Armor);
            case EquipmentSlot.RightRing:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.RingRightHand);
            case EquipmentSlot.LeftRing:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.RingLeftHand);
            case EquipmentSlot.Hands:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Hand);
            case EquipmentSlot.Feet:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Feet);
            case EquipmentSlot.Waist:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Waist);
            case EquipmentSlot.GrimoireOrTrinket:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.GrimoireOrTrinket);
            case EquipmentSlot.Pet:
                return (PermittedEquipmentSlot == PermittedEquipmentSlot.Pet);
            // None and any slot not listed here are never accepted.
            case EquipmentSlot.None:
            default: break;
            }
            return false;
        }

        /// <summary>
        /// Helper for UI etc - to suggest which slot an item might expect to go into. A hint to a player.
        /// </summary>
        public EquipmentSlot GetPreferredSlot()
        {
            // Maps the permission to one suggested slot: any-hand rings suggest the right ring and
            // every permission that allows the primary slot suggests PrimaryWeapon; Prop and
            // unlisted permissions give None.
            switch (PermittedEquipmentSlot)
            {
                case PermittedEquipmentSlot.Head: return EquipmentSlot.Head;
                case PermittedEquipmentSlot.Neck: return EquipmentSlot.Neck;
                case PermittedEquipmentSlot.Cape: return EquipmentSlot.Cape;
                case PermittedEquipmentSlot.Armor: return EquipmentSlot.Armor;
                case PermittedEquipmentSlot.RingRightHand: return EquipmentSlot.RightRing;
                case PermittedEquipmentSlot.RingLeftHand: return EquipmentSlot.LeftRing;
                case PermittedEquipmentSlot.RingAnyHand: return EquipmentSlot.RightRing;
                case PermittedEquipmentSlot.Hand: return EquipmentSlot.Hands;
                case PermittedEquipmentSlot.Feet: return EquipmentSlot.Feet;
                case PermittedEquipmentSlot.Waist: return EquipmentSlot.Waist;
                case PermittedEquipmentSlot.GrimoireOrTrinket: return EquipmentSlot.GrimoireOrTrinket;
                case PermittedEquipmentSlot.Pet: return EquipmentSlot.Pet;
                // this could be confusing, but it's only a hint (for UI)
                case PermittedEquipmentSlot.AnyWeapon: return EquipmentSlot.PrimaryWeapon;
                case PermittedEquipmentSlot.PrimaryWeaponOnly: return EquipmentSlot.PrimaryWeapon;
                case PermittedEquipmentSlot.SecondaryWeaponOnly: return EquipmentSlot.SecondaryWeapon;
                case PermittedEquipmentSlot.BothPrimaryAndSecondary: return EquipmentSlot.PrimaryWeapon;
                default: break;
            }
            return EquipmentSlot.None;
        }

        /// <summary>
        /// Helper method that validates if a given party member can equip
        /// the item in the given slot.
        /// </summary>
        public Boolean CanEquip(GameObject character, EquipmentSlot slot)
        {
            // Any reason other than None counts as failure.
            CannotEquipReason why = WhyCantEquip(character, slot);
            return (why == CannotEquipReason.None);
        }

        // UI utility, shouldn't be used in gameplay code.
        public Boolean MeetsClassRestriction(CharacterStats stats)
        {
            // A null list means no restriction. Otherwise true as soon as the character has a
            // listed class; when none match, the result is true only if every entry was null or
            // empty, so a list of only empty entries restricts nothing.
            if (EquippableGameData.RestrictedToClass != null)
            {
                Boolean hasMismatched = true;
                foreach (CharacterClassGameData cl in EquippableGameData.RestrictedToClass)
                {
                    if (stats.HasClass(cl))
                    {
                        return true;
                    }

                    if (!DataObject.IsNullOrEmpty(cl))
                    {
                        hasMismatched = false;
                    }
                }

                return hasMismatched;
            }

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure is reported: equipment lock, class,
        /// player-only, equip conditionals, shield ban, off-hand ban, soulbind. A character without
        /// CharacterStats passes every check; a null or destroyed character gives Other.
        /// </summary>
        public virtual CannotEquipReason WhyCantEquip(GameObject character, EquipmentSlot slot)
        {
            if (!character)
            {
                return CannotEquipReason.Other;
            }
            // Check class type.
            CharacterStats stats = character.GetComponent<CharacterStats>();
            if (stats != null)
            {
                if (stats.IsEquipmentLocked)
                {
                    return CannotEquipReason.EquipmentLocked;
                }

                if (MeetsClassRestriction(stats) == false)
                {
                    return CannotEquipReason.ClassMismatch;
                }

                if (RestrictedToPlayer)
                {
                    // Has to be the player, unless in the paperdoll
                    if (stats != GameState.PlayerCharacter.Stats &&
                        Paperdoll.IsObjectPaperdoll(character) == false)
                    {
                        // Anyone other than the player character is refused, except in the
                        // paperdoll.
                        return CannotEquipReason.RestrictedToPlayer;
                    }
                }

                // Data conditionals are evaluated against the character, and a false result is
                // reported only as Other.
                if (ScriptManager.EvaluateExpression(EquippableGameData.EquipConditionals, character) == false)
                {
                    return CannotEquipReason.Other;
                }

                if (GetShieldComponent() != null && stats.StatusEffectManager.HasStatusEffect(StatusEffectType.CannotEquipShields))
                {
                    // Shield and off-hand bans from status effects are both reported as
                    // ClassMismatch.
                    return CannotEquipReason.ClassMismatch;
                }

                if (slot == EquipmentSlot.SecondaryWeapon || slot == EquipmentSlot.SecondaryWeapon2)
                {
                    if (stats.StatusEffectManager.HasStatusEffect(StatusEffectType.CannotEquipOffhand))
                    {
                        return CannotEquipReason.ClassMismatch;
                    }
                }

                //Not bound to who is trying to equip it, unless in paperdoll.
                if (Soulbind != null && Soulbind.IsBound && Soulbind.BoundCharacter != character && Paperdoll.IsObjectPaperdoll(character) == false)
                {
                    // A bound soulbind refuses any other character outside the paperdoll.
                    return CannotEquipReason.SoulboundToOther;
                }
            }

            return CannotEquipReason.None;
        }

        /// <summary>
        /// Equips the item to the given slot on the character.
        /// </summary>
        /// <param name="character"></param>
        /// <param name="slot"></param>
        public virtual void Equip(GameObject character, EquipmentSlot slot)
        {
            // The normal path applies effects as well as visuals.
            Equip(character, slot, false);
        }

        /// <summary>
        /// Does everything except don't apply effects (used by the paperdoll)
        /// </summary>
        public virtual void Equip(GameObject character, EquipmentSlot slot, Boolean visualsOnly)
        {
            // Returns silently when CanEquip fails, leaving the item untouched.
            if (!CanEquip(character, slot))
            {
                return;
            }

            // Subscribe equipped item for damage handling
            Health characterHealth = character.GetComponent<Health>();
            if (characterHealth != null)
            {
                // Subscribed before the fake-slot check, so fake slots also receive damage events;
                // the handler then checks that the item is really equipped before adding wear.
                characterHealth.OnDamaged.Subscribe(m_onEquippedOwnerDamaged);
            }

            // Assign the owner
            EquippedOwner = character;

            // Mark as equipped.
            Location = ItemLocation.Equipped;

            // By default, use the sheathed mesh.
            IsSheathed = true;

            // HACK
            if (!IsFakeSlot(slot))
            {
                // Companion objects are notified only for real slots.
                if (Soulbind != null)
                {
                    Soulbind.NotifyEquipped(character);
                }
                if (TalkingItem != null)
                {
                    TalkingItem.NotifyEquipped(character);
                }
                if (Grimoire != null)
                {
                    Grimoire.NotifyEquipped(character);
                }

                AnimationController animationController = character.GetComponent<AnimationController>();
                if (animationController)
                {
                    ShieldComponent shieldComponent = GetShieldComponent();
                    if (shieldComponent != null)
                    {
                        // Only the SecondaryWeapon slot sets the secondary stance; a shield with
                        // an empty stance resets it to 0.
                        if (slot == EquipmentSlot.SecondaryWeapon)
                        {
                            if (shieldComponent.AnimationStance.IsEmpty())
                            {
                                animationController.SetSecondaryStance(0);
                            }
                            else
                            {
                                animationController.SetSecondaryStance(shieldComponent.AnimationStance.Value);
                            }
                        }
                    }
                }

                // Apply auxilliary effects (item mod statuses etc)
                if (Application.isPlaying && !visualsOnly)
                {
                    // Skipped when visualsOnly is set or outside play mode, so the paperdoll gets
                    // visuals without gameplay effects.
                    CharacterStats stats = character.GetComponent<CharacterStats>();
                    if (stats != null)
                    {
                        // Proficiency status should be applied prior to mod on equip / stat adjustments
                        AbilitySource abType = EquipmentSlotToAbilityType(slot);
                        // Proficiency is checked only for the PrimaryWeapon and SecondaryWeapon
                        // slots, and before mod equip effects are applied.
                        if (slot == EquipmentSlot.PrimaryWeapon ||
                             slot == EquipmentSlot.SecondaryWeapon)
                        {
                            // This item was just equipped in the given slot, and might satisfy one of the player's
                            // proficiency requirements.
                            ValidateProficiencyAbility(character);
                        }

                        // Apply mod statuses on equip.
                        ApplyItemModEquipEffects(character, slot, abType);
                    }
                }

                // Attempt to summon the pet, if the item is in the right slot
                TrySummonPet();

                // Create the renderer
                CreateRenderer();
            }

            // Fired for every slot, including fake ones, after the owner is set.
            OnItemEquipped.Trigger(character, this);

            // Fill grimoire
            if (IsGrimoire &&
                 PartyManager.Instance != null &&
                 PartyManager.Instance.IsActivePartyMember(character) == false &&
                 this.Grimoire.GrimoireData != null &&
                 this.Grimoire.GrimoireData.NPCsAutomaticallyFill)
            {
                // For characters outside the active party whose grimoire data sets
                // NPCsAutomaticallyFill, the grimoire is filled from the character.
                this.Grimoire.FillGrimoireFromCharacter(character);
            }
        }

        /// <summary>
        /// For real slots this undoes Equip: renderer, companion notices, damage subscription,
        /// proficiency, mod effects, prop VFX, status effects from this item, shield stance and
        /// pet. For every slot the owner is cleared and OnItemUnequipped fired.
        /// </summary>
        public virtual void UnEquip(GameObject character, EquipmentSlot slot)
        {
            if (!IsFakeSlot(slot))
            {
                // Remove the actual renderer.
                if (m_renderObject != null)
                {
                    // The renderer goes first, before any other state is torn down.
                    DestroyRenderer();
                }
                if (Soulbind != null)
                {
                    Soulbind.NotifyUnequipped(character);
                }
                if (TalkingItem != null)
                {
                    TalkingItem.NotifyUnequipped(character);
                }
                if (Grimoire != null)
                {
                    Grimoire.NotifyUnequipped(character);
                }

                // Unsubscribe from damaged
                Health characterHealth = ComponentUtils.GetComponent<Health>(character);
                // Unsubscribes the same delegate instance Equip subscribed.
                if (characterHealth != null)
                {
                    characterHealth.OnDamaged.Unsubscribe(m_onEquippedOwnerDamaged);
                }

                // Remove abilities
                RemoveProficiencyAbility(character);

                // Remove mod auras
                RemoveItemModEquipEffects(character);

                // Ends every looping prop effect still running.
                ClearAllPropVFX();

                // Remove other status effects
                StatusEffectManager statusEffectManager = character.GetComponent<StatusEffectManager>();
                if (statusEffectManager != null)
                {
                    // Clears all status effects on the character whose origin is this item, beyond
                    // the mod effects removed above.
                    statusEffectManager.ClearStatusEffectsByOrigin(this);
                }

                ShieldComponent shieldComponent = GetShieldComponent();
                if (shieldComponent != null)
                {
                    AnimationController animationController = character.GetComponent<AnimationController>();
                    if (animationController)
                    {
                        // Resets the secondary stance for any shield, whatever the slot.
                        animationController.SetSecondaryStance(0);
                    }
                }

                // Unsummon Pet.
                TryUnsummonPet();
            }

            // Cleared only after TryUnsummonPet, which does nothing once the owner is null.
            EquippedOwner = null;

            OnItemUnequipped.Trigger(character, this);
        }

        /// <summary>
        /// Gives the equipped pet the chance to summon, failing if already summoned
        /// </summary>
        public bool TrySummonPet()
        {
            // Only pet-slot items outside the paperdoll can summon.
            if (Paperdoll.IsObjectPaperdoll(this.EquippedOwner))
            {
                return false;
            }
            if (PermittedEquipmentSlot != PermittedEquipmentSlot.Pet)
            {
                return false;
            }

            NPCAppearance appearance = this.EquippedOwner.GetComponent<NPCAppearance>();
            // Reading AttackSummon may allocate it here on first use.
            AttackSummon attackSummon = this.AttackSummon;
            // An owner without NPCAppearance always allows the summon; one with it must show the
            // pet slot.
            if (appearance == null || appearance.GetSlotVisibility(this.EquippedSlot))
            {
                if (attackSummon != null && attackSummon.ActiveSummons.Count == 0)
                {
                    // Summons only when none is active, placing it one unit in front of the owner.
                    attackSummon.ResolveImmediately(this.EquippedOwner.transform.position + this.EquippedOwner.transform.forward);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the equipped pet the chance to remove from the world
        /// </summary>
        public bool TryUnsummonPet()
        {
            // A null owner or paperdoll owner returns false, as do non-pet items.
            if (EquippedOwner == null || Paperdoll.IsObjectPaperdoll(this.EquippedOwner))
            {
                return false;
            }
            if (PermittedEquipmentSlot != PermittedEquipmentSlot.Pet)
            {
                return false;
            }

            AttackSummon attackSummon = this.AttackSummon;
            // Deactivates summons only when some are active, and reports whether it did.
            if (attackSummon != null && attackSummon.ActiveSummons.Count > 0)
            {
                attackSummon.DeactivateSummons();
                return true;
            }
            return false;
        }

        private void OnEquippedOwnerDamaged(GameObject source, CombatEventArgs args)
        {
            // Only hits from an attack with data and positive final damage cause wear.
            if (!DataObject.IsNullOrEmpty(args.Damage.AttackData) && args.Damage.FinalAdjustedDamage > 0.0f)
            {
                // Only shields and armor wear, and only while the owner's Equipment still lists
                // this item as equipped; each qualifying hit adds exactly 1.
                if (GetShieldComponent() != null || GetArmorComponent() != null)
                {
                    Equipment owner = ComponentUtils.GetComponent<Equipment>(this.EquippedOwner);
                    if (owner != null)
                    {
                        if (owner.CurrentItems.IsEquipped(this))
                        {
                            // Hit by a blow, with a generic attack.
                            AddDurabilityDamage(1);
                        }
                    }
                }
            }
        }

        public void ClearDurabilityDamage()
        {
            // Adds the negative of the current damage, so 3 becomes 3 + (-3) = 0; it passes the
            // same gate, unstacking and wear-mod path, so when the gate returns early the damage
            // stays.
            AddDurabilityDamage(-DurabilityDamage);
        }

        /// <summary>
        /// Skipped when equipment wear is disabled, when the data is flagged never-drop, or when an
        /// owner exists that is not an active party member.
        /// </summary>
        public void AddDurabilityDamage(float amount)
        {
            // Never damage quest or non-dropable items.
            if (!Conditionals.IsEquipmentWearEnabled() || ItemData.NeverDropAsLoot ||
                (EquippedOwner != null && !PartyManager.Instance.IsActivePartyMember(EquippedOwner)))
            {
                return;
            }

            // Wear is applied to an unstacked instance, which is restacked at the end of the
            // non-breaking path.
            Item targetMod = UnstackInstance();
            if (targetMod != null)
            {
                Equippable targetEquippable = (Equippable)targetMod;

                float damageToDestroy = ItemRepairSettingsGameData.Instance.GetDurabilityDamageToDestroy(EquippableGameData);
                // Capped at the destroy threshold: with threshold 10, current 9 and amount 3 the
                // result is min(10, 12) = 10, which reaches the threshold.
                targetEquippable.DurabilityDamage = Mathf.Min(damageToDestroy, targetEquippable.DurabilityDamage + amount);

                // Quest items are capped but never broken.
                if (!ItemData.IsQuestItem && targetEquippable.DurabilityDamage >= damageToDestroy)
                {
                    // Combines two string-table entries with a link to this item and the owner's
                    // colored name, shown in red on the combat console.
                    Console.AddMessage(GuiStringTable.GetText(2939).Format(TextTagging.CreateLinkText(TextTagging.LinkProtocol.OnyxObject, this.GetUniqueID().ToString(), IDisplayNameUtilities.GetName(this)) + GuiStringTable.GetText(1731).Format(CharacterStatsUtility.NameColored(EquippedOwner))), EquippedOwner, Color.red, ConsoleState.Combat);

                    // The popup text is chosen by item type: armor, shield, or anything else.
                    if (ItemData.IsOfType(ItemType.Armor))
                    {
                        UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5006), EquippedOwner);
                    }
                    else if (ItemData.IsOfType(ItemType.Shield))
                    {
                        UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5010), EquippedOwner);
                    }
                    else
                    {
                        UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5008), EquippedOwner);
                    }

                    // break the item
                    var brokenItemData = ItemRepairSettingsGameData.Instance.GetBrokenItem(ItemData);
                    // The broken replacement comes from the repair settings for this item's data.
                    EquippableGameData brokenEquippableGD = brokenItemData as EquippableGameData;
                    GameObject character = EquippedOwner;
                    // Slot and weapon-set index are read for the unstacked instance, so the broken
                    // item goes into the same place.
                    EquipmentSlot slot = OwnerEquipment.EquippedItems.GetSlot(targetEquippable);
                    int weaponSetIndex = OwnerEquipment.EquippedItems.GetWeaponSetIndexForItem(targetEquippable);
                    // This destroys the current item and replaces it with the new item automagically!
                    Equippable newEquippable = OwnerEquipment.Equip(brokenEquippableGD, slot, weaponSetIndex, EquipFlags.Forced);
                    // The returned instance is destroyed and the character's appearance
                    // regenerated when it has a BaseAppearance.
                    if (newEquippable != null)
                    {
                        newEquippable.Destroy();
                        BaseAppearance appearance = character.GetComponent<BaseAppearance>();
                        if (appearance)
                        {
                            appearance.Regenerate();
                        }
                    }
                    // Returns here without calling RestackInstance.
                    return;
                }
                else
                {
                    // Below the threshold, the wear mod for the current damage is compared with
                    // the attached mods; only when it is missing are mods with positive
                    // DurabilityDamage removed and the new one attached, with a console message
                    // and popup.
                    ItemModGameData mod = GetDesiredDurabilityDamageMod();
                    if (!DataObject.IsNullOrEmpty(mod) && !HasItemMod(mod))
                    {
                        Console.AddMessage(GuiStringTable.GetText(4993).Format(TextTagging.CreateLinkText(TextTagging.LinkProtocol.OnyxObject, this.GetUniqueID().ToString(), IDisplayNameUtilities.GetName(this)) + GuiStringTable.GetText(1731).Format(CharacterStatsUtility.NameColored(EquippedOwner))), EquippedOwner, Color.red, ConsoleState.Combat);
                        if (ItemData.IsOfType(ItemType.Armor))
                        {
                            UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5005), EquippedOwner);
                        }
                        else if (ItemData.IsOfType(ItemType.Shield))
                        {
                            UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5009), EquippedOwner);
                        }
                        else
                        {
                            UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5007), EquippedOwner);
                        }

                        // Scans backwards so removing a wear mod does not skip the next one.
                        for (Int32 i = AttachedItemMods.Count - 1; i >= 0; i--)
                        {
                            if (AttachedItemMods[i].ItemModData.DurabilityDamage > 0.0f)
                            {
                                DestroyItemMod(AttachedItemMods[i]);
                            }
                        }

                        AttachItemMod(mod);
                    }
                }

                // Hands the unstacked instance back to the stack after the wear change.
                RestackInstance(targetEquippable);
            }
        }

        public float GetDurabilityDamage()
        {
            return DurabilityDamage;
        }

        /// <summary>
        /// Shields are checked before armor, so an item with both components uses the shield mod;
        /// other items get Empty, which AddDurabilityDamage treats as nothing to attach.
        /// </summary>
        protected virtual ItemModGameData GetDesiredDurabilityDamageMod()
        {
            if (GetShieldComponent() != null)
            {
                return ItemRepairSettingsGameData.Instance.GetShieldDurabilityDamageMod(DurabilityDamage);
            }
            if (GetArmorComponent() != null)
            {
                return ItemRepairSettingsGameData.Instance.GetArmorDurabilityDamageMod(DurabilityDamage);
            }
            return ItemModGameData.Empty;
        }

        /// <summary>
        /// Sums the DurabilityDamage values on the data of every attached mod.
        /// </summary>
        public float GetModDurabilityDamageValue()
        {
            float totalDamage = 0.0f;
            foreach (ItemMod mod in AttachedItemMods)
            {
                totalDamage += mod.ItemModData.DurabilityDamage;
            }
            return totalDamage;
        }

        /// <summary>
        /// Checks the character to see if they have the correct status effect to
        /// grant them a proficiency ability.
        /// </summary>
        public void ValidateProficiencyAbility(GameObject parent)
        {
            // Grants when the character has a WeaponProficiency effect for this item's weapon
            // type, otherwise removes; the IsGrantingProficiencyAbility guard makes repeat calls
            // harmless.
            var stats = ComponentUtils.GetComponent<CharacterStats>(parent);
            if (stats != null && stats.StatusEffectManager.HasStatusEffect(StatusEffectType.WeaponProficiency, new StatusEffectQueryParams() { WeaponType = EquipmentType }))
            {
                GrantProficiencyAbility(parent);
            }
            else
            {
                RemoveProficiencyAbility(parent);
            }
        }

        /// <summary>
        /// Does nothing unless this item is currently granting an ability.
        /// </summary>
        private void RemoveProficiencyAbility(GameObject parent)
        {
            if (IsGrantingProficiencyAbility)
            {
                var stats = ComponentUtils.GetComponent<CharacterStats>(parent);
                if (stats != null)
                {
                    stats.RemoveProficiencyAbility(this);
                }
                // The flag is cleared even when the parent has no CharacterStats.
                IsGrantingProficiencyAbility = false;
            }
        }

        /// <summary>
        /// Needs a proficient ability in data and CharacterStats on the parent; the flag is set
        /// only after the ability was added.
        /// </summary>
        private void GrantProficiencyAbility(GameObject parent)
        {
            if (!IsGrantingProficiencyAbility && !DataObject.IsNullOrEmpty(EquippableGameData.ProficientAbility))
            {
                var stats = ComponentUtils.GetComponent<CharacterStats>(parent);
                if (stats != null)
                {
                    stats.AddProficiencyAbility(this);
                    IsGrantingProficiencyAbility = true;
                }
            }
        }

        /// <summary>
        /// Forwards to each attached mod in list order.
        /// </summary>
        public virtual void ApplyLaunchEffects(GameObject parent)
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                itemMod.ApplyLaunchEffects(parent);
            }
        }

        /// <summary>
        /// Forwards to each attached mod in list order.
        /// </summary>
        public virtual void ApplyOneHitLaunchEffects(GameObject parent)
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                itemMod.ApplyOneHitLaunchEffects(parent);
            }
        }

        public void ApplyItemModAttackEffects(GameObject owner, CharacterStats enemyStats, DamageInfo info, List<StatusEffectAddResult> appliedEffects)
        {
            // Damage flagged NegateEffects applies no mod attack effects at all.
            if (info.NegateEffects)
            {
                return;
            }

            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                // Each mod receives this item as the source and appends its results to
                // appliedEffects.
                itemMod.ApplyAttackEffects(owner, enemyStats, info, this, appliedEffects);
            }
        }

        /// <summary>
        /// Every attached mod gets a chance to proc on the given damage.
        /// </summary>
        public void ApplyItemModDamageProcs(DamageInfo damage)
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                itemMod.ApplyDamageProcs(damage);
            }
        }

        /// <summary>
        /// Called from Equip after the proficiency check, with the ability source derived from the
        /// slot.
        /// </summary>
        private void ApplyItemModEquipEffects(GameObject character, EquipmentSlot slot, AbilitySource abType)
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                itemMod.ApplyEquipEffects(character, slot, abType);
            }
        }

        /// <summary>
        /// Each mod appends the effect objects it creates to the fx list.
        /// </summary>
        public void ApplyItemModEquipFX(GameObject targetObject, List<GameObject> fx)
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                itemMod.ApplyEquipFX(targetObject, fx);
            }
        }

        /// <summary>
        /// Removes each mod's equip effects from the character, passing this item.
        /// </summary>
        private void RemoveItemModEquipEffects(GameObject character)
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                itemMod.RemoveEquipEffects(character, this);
            }
        }

        /// <summary>
        /// Subscribes HandleChargedUsage to the charge ability of each charged mod and records that
        /// listening began.
        /// </summary>
        private void StartListeningForChargedUsage()
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                if (itemMod.Charged)
                {
                    itemMod.ChargeAbility.OnConsumeResources += HandleChargedUsage;
                }
            }
            m_listeningForChargedUsage = true;
        }

        /// <summary>
        /// Unsubscribes only when listening began, mirroring the subscriptions made in
        /// StartListeningForChargedUsage.
        /// </summary>
        private void StopListeningForChargedUsage()
        {
            if (m_listeningForChargedUsage)
            {
                for (Int32 i = 0; i < AttachedItemMods.Count; i++)
                {
                    ItemMod itemMod = AttachedItemMods[i];
                    if (itemMod.Charged)
                    {
                        itemMod.ChargeAbility.OnConsumeResources -= HandleChargedUsage;
                    }
                }
                m_listeningForChargedUsage = false;
            }
        }

        /// <summary>
        /// The item is unequipped and destroyed only when every mod is charged and none has charges
        /// left; with charged mods holding 0 and 2 charges, the second stops the scan.
        /// </summary>
        private void HandleChargedUsage(GenericAbility source, CombatEventArgs args)
        {
            for (Int32 i = 0; i < AttachedItemMods.Count; i++)
            {
                ItemMod itemMod = AttachedItemMods[i];
                if (itemMod.Charged == false)
                {
                    // Quit as soon as find one that's not a charged mod
                    return;
                }
                if (itemMod.GetChargesLeft() > 0)
                {
                    // Quit as soon as find a charged mod that still has charges
                    return;
                }
            }
            // No mods with charges left
            // Unequip and destroy the item.
            UnEquip(EquippedOwner, EquippedSlot);
            Destroy();
        }

        /// <summary>
        /// Only the main weapon slots map to WeaponOrShield; PrimaryWeapon2, SecondaryWeapon2,
        /// props and None fall through to Equipment.
        /// </summary>
        public static AbilitySource EquipmentSlotToAbilityType(EquipmentSlot slot)
        {
            if (slot == EquipmentSlot.LeftRing || slot == EquipmentSlot.RightRing)
            {
                return AbilitySource.Ring;
            }
            else if (slot == EquipmentSlot.PrimaryWeapon || slot == EquipmentSlot.SecondaryWeapon)
            {
                return AbilitySource.WeaponOrShield;
            }
            return AbilitySource.Equipment;
        }

        /// <summary>
        /// Looked up on the item data, so the answer is the same for every instance of that data.
        /// </summary>
        public ArmorComponent GetArmorComponent()
        {
            return ItemData.GetComponent<ArmorComponent>();
        }

        /// <summary>
        /// Looked up on the item data; shield presence drives stance, durability wear and the
        /// shield equip ban.
        /// </summary>
        public ShieldComponent GetShieldComponent()
        {
            return ItemData.GetComponent<ShieldComponent>();
        }

        // Used for guns mainly - see EquippableGameData.PropVisualEffects for details
        // Launches visual effects given from the prop via events
        public void LaunchPropVFX(int index, VisualStateEffectEvent eventType)
        {
            // Indices at or beyond the data's effect array are ignored.
            if (index < EquippableGameData.PropVisualEffects.Length)
            {
                VisualStateVisualEffect vfx = EquippableGameData.PropVisualEffects[index];

                // Ignore already created looping effects
                if (vfx != null && vfx.Loop && m_activePropVFX.ContainsKey(index))
                {
                    return;
                }

                // An effect launches only with a live renderer and when its event matches the one
                // raised.
                if (this.ItemRenderer != null && vfx != null && vfx.Event == eventType)
                {
                    GameObject result = GameUtilities.LaunchSingleItemEffect(
                                             vfx.VisualEffect,
                                             this.ItemRenderer.gameObject,
                                             vfx.AttachPoint,
                                             vfx.AttachMode,
                                             vfx.Loop);
                    if (result != null)
                    {
                        if (vfx.Loop)
                        {
                            // Only looping effects are remembered; the ContainsKey check above
                            // keeps Add from meeting a duplicate index.
                            m_activePropVFX.Add(index, result);
                        }
                        if (Paperdoll.IsObjectPaperdoll(EquippedOwner))
                        {
                            // On a paperdoll owner the effect moves to the paperdoll layer and its
                            // end handler is flagged accordingly.
                            Paperdoll.SetPaperdollLayer(result, true);
                            EndVFXHandler endVFXHandler = result.GetComponent<EndVFXHandler>();
                            if (endVFXHandler != null)
                            {
                                endVFXHandler.IsOnPaperdoll = true;
                            }
                        }
                    }
                }
            }
        }

        // Used for guns mainly - see EquippableGameData.PropVisualEffects for details
        // Clears visual effects created by LaunchPropVFX
        public void ClearPropVFX(int index)
        {
            // Ends the remembered effect at once and forgets it; indices with no running effect
            // are ignored.
            if (index < EquippableGameData.PropVisualEffects.Length)
            {
                GameObject effect = null;
                if (m_activePropVFX.TryGetValue(index, out effect))
                {
                    GameUtilities.EndVisualEffect(effect, 0.0f);
                    m_activePropVFX.Remove(index);
                }
            }
        }

        public void ClearAllPropVFX()
        {
            // clear in reverse order just in case one destroys another when being cleared
            for (int i = EquippableGameData.PropVisualEffects.Length - 1; i >= 0; i--)
            {
                // Indices run from the array length down to 0, ending any remembered effect at
                // each.
                ClearPropVFX(i);
            }
        }

        // Loot Drop Alternative begin
        /// <summary>
        /// The loot-droppable alternative version of this equippable, if any.
        /// </summary>
        public Equippable LootDropAlternative
        {
            // Not saved; InitializeLootDropAlternative rebuilds it after first initialization and
            // after loading.
            get { return m_lootDropAlternative; }
        }
        
        public void SetToNeverDropAsLoot()
        {
            // Sets the persistent flag that InitializeLootDropAlternative checks.
            this.NeverDropAsLoot = true;
        }

        public void SetLootDropAlternativeData(EquippableGameData alternativeData)
        {
            this.LootDropAlternativeData = alternativeData;
        }

        /// <summary>
        /// Private so the two-way link is set only from InitializeLootDropAlternative.
        /// </summary>
        private void SetLootDropAlternative(Equippable alternative)
        {
            this.m_lootDropAlternative = alternative;
        }

        public void ClearLootDropAlternative()
        {
            // Clears only this side of the two-way link.
            this.m_lootDropAlternative = null;
        }

        /// <summary>
        /// Should be called after first time initialized.  Handles the alternative loot drops. 
        /// </summary>
        private void InitializeLootDropAlternative()
        {
            // Allocates only when this item is flagged never-drop, has alternative data, and has
            // no alternative yet, so repeated calls from FirstTimeInitialize and PostLoad do not
            // allocate another.
            if (NeverDropAsLoot && 
                !DataObject.IsNullOrEmpty(LootDropAlternativeData) &&
                m_lootDropAlternative == null)
            {
                Equippable alternative = (Equippable)ItemManager.Allocate(LootDropAlternativeData, false);
                // Maintain a two way pointer
                alternative.SetLootDropAlternative(this);
                this.SetLootDropAlternative(alternative);
            }
        }
        // Loot Drop Alternative end


        public string GetItemModEffects(string delimiter)
        {
            // Mods hidden from UI are skipped; each remaining mod gives its bold name alone or
            // name and effects combined through a string-table format, followed by the delimiter,
            // so the result ends with a trailing delimiter.
            StringBuilder stringBuilder = new StringBuilder();
            foreach (ItemMod mod in AttachedItemMods)
            {
                if (mod.ItemModData.HideFromUI)
                {
                    continue;
                }
                // An empty array makes TrimEnd strip trailing white space before color symbols are
                // removed.
                string effects = NGUITools.StripColorSymbols(mod.GetEffects(StatusEffectFormatMode.InspectWindow).TrimEnd(new char[0]));
                string modName = "<b><xg>" + mod.ItemModData.GetDisplayName() + "</xg></b>";
                if (string.IsNullOrEmpty(effects))
                {
                    stringBuilder.Append(modName);
                }
                else
                {
                    stringBuilder.AppendGuiFormat(2586, new object[2] { modName, effects });
                }
                stringBuilder.Append(delimiter);
            }
            return stringBuilder.ToString();
        }

        public string GetItemModEffectsFormatWC(StatBlockUtils.StringKeyColors color)
        {
            // Same filtering as GetItemModEffects, but each mod becomes its own line formatted
            // with the given color.
            StringBuilder stringBuilder = new StringBuilder();

            foreach (ItemMod mod in AttachedItemMods)
            {
                if (mod.ItemModData.HideFromUI)
                {
                    continue;
                }

                var name = "<xg>" + mod.ItemModData.GetDisplayName() + "</xg>";
                string effects = NGUITools.StripColorSymbols(mod.GetEffects(StatusEffectFormatMode.InspectWindow).TrimEnd(new char[0]));
                if (!string.IsNullOrEmpty(effects))
                {
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(name, color, effects));
                }
                else
                {
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyAlone(name, color));
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns a comma-delimited list of type properties, e.g. Armor, Weapon, Main Hand, Two-hand, etc.
        /// </summary>
        public override string GetTypeBlock()
        {
            // First entry: weapon type name, else armor category for items usable in the armor
            // slot, else the preferred slot's name. Then a handedness entry for weapon permissions
            // and a soulbind entry; a two-handed soulbound weapon gives three entries.
            List<String> items = new List<String>();
            // Weapons and shields
            if (EquipmentType != WeaponType.None)
            {
                WeaponTypeGameData weapongd = CustomGameDataLookup.GetWeaponTypeGameDataObject(EquipmentType);
                items.Add(weapongd.GetDisplayName());
            }
            else if (CanUseSlot(EquipmentSlot.Armor))
            {
                ArmorComponent armorComp = GetArmorComponent();
                if (armorComp != null)
                {
                    items.Add(GuiStringTable.Format(441, GuiStringTable.GetArmorCategoryString(armorComp.ArmorCategory)));
                }
                else
                {
                    // Armor-slot items without an ArmorComponent use a generic string-table entry.
                    items.Add(GuiStringTable.GetText(1426));
                }
            }
            // Other slots
            else if (GetPreferredSlot() != EquipmentSlot.None)
            {
                items.Add(GuiStringTable.GetEquipmentSlotString(GetPreferredSlot()));
            }

            // Hand slots
            if (PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary)
            {
                // Two-handed and other weapon permissions each add a different handedness entry.
                items.Add(GuiStringTable.GetText(1805));
            }
            else if (PermittedEquipmentSlot == PermittedEquipmentSlot.PrimaryWeaponOnly ||
                PermittedEquipmentSlot == PermittedEquipmentSlot.SecondaryWeaponOnly ||
                PermittedEquipmentSlot == PermittedEquipmentSlot.AnyWeapon)
            {
                items.Add(GuiStringTable.GetText(1806));
            }

            // Soulbind restricted
            if (Soulbind != null)
            {
                items.Add(GuiStringTable.GetText(2044));
            }

            // Entries are joined with the localized comma.
            String typeBlock = TextUtils.Join(GuiStringTable.Comma(), items, false);
            return typeBlock;
        }

        public override String GetFlavorText()
        {
            String baseFlavorText = base.GetFlavorText();

            // SOULBIND EXTRA DESCRIPTION GOES HERE.
            if (this.Soulbind != null)
            {
                String extraDescription = this.Soulbind.GetExtraDescription();

                if (!String.IsNullOrEmpty(extraDescription))
                {
                    // The soulbind text follows a blank line after the base flavor text.
                    baseFlavorText += "\n\n" + extraDescription;
                }
            }

            return baseFlavorText;
        }

        public override StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            // The attack description comes first, with a context whose data owner is this item and
            // the equipped owner used when none is passed.
            AttackBase attack = Attack;
            if (attack != null)
            {
                StatusEffectContext context = new StatusEffectContext();
                context.AddDataOwner(this);
                attack.GetString(stringEffects, owner == null ? this.EquippedOwner : owner, context, StatBlockUtils.StringKeyColors.Default);
            }

            return base.GetStatBlockEffects(stringEffects, owner);
        }

        public override InspectWindowType GetInspectWindowType()
        {
            // The window type comes from the equippable data.
            return EquippableGameData.GetInspectWindowType();
        }

        /// <summary>
        /// Ran before it has been saved out when none of the object have been destroyed (so everything has a valid instanceId)
        /// - it may have an attachment etc.
        /// </summary>
        public override void PreSave()
        {
            // Turns the live owner and talking item into object ids for Save; with no owner the
            // previous id is left as it was.
            base.PreSave();
            if (EquippedOwner != null)
            {
                m_equippedOwnerGuid = InstanceID.GetObjectID(EquippedOwner);
            }
            if (TalkingItem != null)
            {
                m_talkingItemGuid = InstanceID.GetObjectID(TalkingItem.gameObject);
            }
        }

        /// <summary>
        /// Ran after it has been loaded (and all objects have been instantiated) so you can get an object or attachment from its id.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();
            // Destroyed items stop right after base.PostLoad.
            if (Location == ItemLocation.Destroyed)
            {
                return; // Deal with this a level above
            }

            if (m_equippedOwnerGuid != Guid.Empty)
            {
                GameObject equippedOwnerGameObject = InstanceID.GetObjectByID(m_equippedOwnerGuid);
                // Goes through the setter, so OwnerEquipment is re-derived and the summon attack
                // may be allocated; the id is cleared afterwards.
                EquippedOwner = equippedOwnerGameObject;
                m_equippedOwnerGuid = Guid.Empty;
            }

            if (m_talkingItemGuid != Guid.Empty)
            {
                GameObject talkingItemGameObject = InstanceID.GetObjectByID(m_talkingItemGuid);
                TalkingItem = ComponentUtils.GetComponent<TalkingItem>(talkingItemGameObject);
                m_talkingItemGuid = Guid.Empty;

                // A talking item loaded before this item has no item yet, so it is initialized
                // here with this item and the data's component.
                if (TalkingItem != null && TalkingItem.Item == null)
                {
                    // If the talking item came BEFORE the item in hierarchy, the talking item did not properly
                    // init.  Do so now explicitly (see SceneLoader bullet 5).
                    TalkingItemComponent newTalkingItemComponent = EquippableGameData.GetComponent<TalkingItemComponent>();
                    if (newTalkingItemComponent != null)
                    {
                        TalkingItem.Initialize(this, newTalkingItemComponent);
                    }
                }
            }

            // Upgrade variables.
            if (m_loadVersion < 5 && AttachedItemMods.Count == 0)
            {
                // Ought to be done in the game data generation process, but I want this
                // to occur only once.
                AttachStartingMods();
            }

            // Defensive programming.  Prob dont need to do this at this point.
            for (int i = AttachedItemMods.Count - 1; i >= 0; i--)
            {
                // Mods whose data is missing are removed with RemoveAt rather than DestroyItemMod,
                // so no event fires and the mod's Destroy is not called.
                if (DataObject.IsNullOrEmpty(AttachedItemMods[i].ItemModData))
                {
                    UIDebug.LogOnScreenWarning("Destroying item mod on Equippable '" + GameDataUtility.GetDebugName(this) + "' because the GameData was missing.", UIDebug.Department.Design, 10);
                    AttachedItemMods.RemoveAt(i);
                }
            }

            // Rebuilds the unsaved loot-drop alternative link.
            InitializeLootDropAlternative();
        }

        public IEnumerator<ItemMod> GetEnumerator()
        {
            // Returns the List enumerator, so adding or removing mods during enumeration throws
            // InvalidOperationException.
            return AttachedItemMods.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return AttachedItemMods.GetEnumerator();
        }

        /// <summary>
        /// Root object built by CreateRenderer; while non-null, CreateRenderer refuses to build
        /// another.
        /// </summary>
        protected GameObject   m_renderObject;
        protected ItemRenderer m_itemRenderer;
        /// <summary>
        /// Records whether charge-usage handlers are subscribed, so StopListeningForChargedUsage
        /// unsubscribes only after a start.
        /// </summary>
        protected Boolean      m_listeningForChargedUsage;
        /// <summary>
        /// Written only through the EquippedOwner setter, which also updates OwnerEquipment and
        /// attacks.
        /// </summary>
        private GameObject     m_equippedOwner;
        [NonSerialized]
        private StatusEffectInstance m_summoningEffect;

        // Events


        /// <summary>
        /// Launched when the list of item mods changes
        /// </summary>
        public LazyOnyxEvent<Equippable> OnItemModsChanged = new LazyOnyxEvent<Equippable>();

        // Launched when this item is equipped
        public LazyOnyxEvent<GameObject, Equippable> OnItemEquipped = new LazyOnyxEvent<GameObject, Equippable>();
        // Launched when this item is unequipped
        public LazyOnyxEvent<GameObject, Equippable> OnItemUnequipped = new LazyOnyxEvent<GameObject, Equippable>();
        /// <summary>
        /// Created in the constructor and reused by Equip and UnEquip.
        /// </summary>
        private Action<GameObject, CombatEventArgs> m_onEquippedOwnerDamaged;

        /// <summary>
        /// Filled lazily by the AttackSummon getter and not saved.
        /// </summary>
        [NonSerialized]
        protected AttackSummon m_attackSummon;

        /// <summary>
        /// Changed only through IsSheathed, which ignores requests when sheathing is not allowed.
        /// </summary>
        protected Boolean m_isSheathed;

        [NonSerialized]
        private Equippable m_lootDropAlternative;

        /// <summary>
        /// Plain holder for every saved field, reached only through the wrapper properties and the
        /// loaders.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public List<ItemMod> AttachedItemMods = new List<ItemMod>();

            [NonSerialized]
            public Grimoire Grimoire = null;

            [NonSerialized]
            public Soulbind Soulbind = null;

            [NonSerialized]
            public Boolean NeverDropAsLoot = false;

            [NonSerialized]
            public EquippableGameData LootDropAlternativeData = EquippableGameData.Empty;

            [NonSerialized]
            public Boolean IsGrantingProficiencyAbility = false;

            [NonSerialized]
            public Guid m_talkingItemGuid = new Guid("00000000-0000-0000-0000-000000000000");

            [NonSerialized]
            public Guid m_equippedOwnerGuid = new Guid("00000000-0000-0000-0000-000000000000");

            [NonSerialized]
            public float DurabilityDamage = 0.0f;

            [NonSerialized]
            public EquippableGameData OverrideAttackSummonItem = EquippableGameData.Empty;

            /// <summary>
            /// Resets the mod list and the trailing fields; Grimoire and Soulbind are left as they
            /// are, and the loaders set them only when the stream has them.
            /// </summary>
            public void Clear()
            {
                AttachedItemMods.Clear();
                NeverDropAsLoot = false;
                LootDropAlternativeData = EquippableGameData.Empty;
                IsGrantingProficiencyAbility = false;
                m_talkingItemGuid = new Guid("00000000-0000-0000-0000-000000000000");
                m_equippedOwnerGuid = new Guid("00000000-0000-0000-0000-000000000000");
                DurabilityDamage = 0.0f;
                OverrideAttackSummonItem = EquippableGameData.Empty;
            }
        }

        /// <summary>
        /// A negative value marks the mod value stale; attaching or destroying a mod through the
        /// helpers sets it back to -1.
        /// </summary>
        private OnyxInt m_itemModsValue = -1;
        /// <summary>
        /// Maps a prop effect index to its running looping effect, filled by LaunchPropVFX and
        /// emptied by ClearPropVFX.
        /// </summary>
        private Dictionary<int, GameObject> m_activePropVFX = new Dictionary<int, GameObject>();
    }
}
