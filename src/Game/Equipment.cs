/*
 * A character's equipment: the items worn in each slot and the weapon sets, held in an
 * EquipmentSet. Equip puts an item in a slot and hands back the one it replaces (the caller keeps
 * it, e.g. in an inventory); EquipDiscard destroys the replaced item; UnEquip takes an item out and
 * hands it to the caller. Every change raises OnEquipmentChanged. The equipped weapons give the
 * character's primary and secondary attacks; the armour and shield give armour ratings, immunities
 * and defense bonuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Every member reaches the items through CurrentItems, so all equipment state lives in one
    /// EquipmentSet; the only other state is the set of locked slots. Enumerating the component
    /// yields only the Equippable entries of that set.
    /// </summary>
    public class Equipment : OnyxBehavior, IPersistentData, IPersistentDataJson, IEnumerable<Equippable>
    {
        /// <summary>
        /// Returned by GetTypeID to name this component's data in save files.
        /// </summary>
        public static readonly Guid TypeID = new Guid("0f1b8d4a-6c2e-4b7a-9d3f-5e8a1c2b7d64");
        /// <summary>
        /// Returned by GetSaveVersion. Load only passes the version it receives on to
        /// SaveLoadManager; the set itself is loaded with EquipmentSet.SaveVersion.
        /// </summary>
        public const int SaveVersion = 2;

        /// <summary>When set, durability changes of items are logged.</summary>
        public static bool DurabilityDebug;

        public delegate void EquipmentChanged(GameObject sender, EquipmentChangedEventArgs e);

        /// <summary>
        /// Raised after each change made through RaiseChanged and after a weapon-set switch. It is
        /// checked for null first, so having no subscribers is fine.
        /// </summary>
        public event EquipmentChanged OnEquipmentChanged;

        /// <summary>
        /// When false, SheatheWeapons(true) does nothing, but SheatheWeapons(false) still draws the
        /// weapons.
        /// </summary>
        public bool CanSheathe = true;

        private EquipmentSet m_currentItems;
        /// <summary>
        /// Only IsSlotLocked reads this here. A locked slot makes an unforced Equip hand the item
        /// straight back.
        /// </summary>
        private readonly HashSet<EquipmentSlot> m_lockedSlots = new HashSet<EquipmentSlot>();

        public EquipmentSet CurrentItems
        {
            get
            {
                // The set is created on first access, so no member ever sees a null set.
                if (m_currentItems == null)
                {
                    m_currentItems = new EquipmentSet();
                    m_currentItems.SetOwner(gameObject);
                    // A fresh set gets one weapon set bound to this component, so WeaponSetCount
                    // starts at 1 rather than 0.
                    if (m_currentItems.WeaponSets.Length == 0) m_currentItems.WeaponSets = new[] { new WeaponSet(this) };
                }
                return m_currentItems;
            }
        }

        public EquipmentSet EquippedItems { get { return CurrentItems; } }

        public int WeaponSetCount { get { return CurrentItems.WeaponSets.Length; } }

        public WeaponSet GetWeaponSet(int index) { return CurrentItems.GetWeaponSet(index); }

        public AttackBase PrimaryAttack
        {
            get { Equippable weapon = CurrentItems.PrimaryWeapon; return weapon != null ? weapon.Attack : null; }
        }

        public AttackBase SecondaryAttack
        {
            get { Equippable weapon = CurrentItems.SecondaryWeapon; return weapon != null ? weapon.Attack : null; }
        }

        public bool IsWieldingTwoHandedWeapon { get { return CurrentItems.IsWieldingTwoHandedWeapon; } }

        public bool IsDualWielding
        {
            get
            {
                Equippable secondary = CurrentItems.SecondaryWeapon;
                // The secondary must have an Attack and no shield may be equipped. A shield in the
                // secondary slot therefore never counts as dual wielding.
                return CurrentItems.PrimaryWeapon != null && secondary != null && secondary.Attack != null && !HasShieldEquipped();
            }
        }

        public bool HasSummonedWeapon
        {
            get
            {
                Equippable primary = CurrentItems.PrimaryWeapon, secondary = CurrentItems.SecondaryWeapon;
                return (primary != null && primary.IsSummoned) || (secondary != null && secondary.IsSummoned);
            }
        }

        private ShieldComponent Shield
        {
            get
            {
                Equippable secondary = CurrentItems.SecondaryWeapon;
                ShieldComponent shield = secondary != null ? secondary.GetShieldComponent() : null;
                // ShieldComponent.Empty is treated like a missing shield, so callers only need to
                // test for null.
                return shield == null || shield == ShieldComponent.Empty ? null : shield;
            }
        }

        private ArmorComponent Armor
        {
            get
            {
                Equippable chest = CurrentItems.Chest;
                ArmorComponent armor = chest != null ? chest.GetArmorComponent() : null;
                // Armour comes only from the Chest slot. ArmorComponent.Empty counts as no armour.
                return armor == null || armor == ArmorComponent.Empty ? null : armor;
            }
        }

        public bool HasShieldEquipped() { return Shield != null; }

        public int GetShieldAccuracyBonus(StatBreakdown breakdown)
        {
            ShieldComponent shield = Shield;
            return shield != null ? shield.BaseAccuracyBonus : 0;
        }

        public int GetShieldBaseDefenseBonus(DefenseType defense, StatBreakdown breakdown)
        {
            ShieldComponent shield = Shield;
            return shield != null ? shield.GetBaseDefenseBonus(defense) : 0;
        }

        public AdjustedValue CalculateArmorRating(DamageType damageType, GameObject wearer, StatBreakdown breakdown)
        {
            ArmorComponent armor = Armor;
            // Without chest armour the rating is 0f, converted to AdjustedValue.
            return armor != null ? armor.GetArmorRating(damageType, wearer, breakdown) : 0f;
        }

        public bool IsImmuneToDamageType(DamageType damageType)
        {
            ArmorComponent armor = Armor;
            // With no chest armour nothing is immune. Damage types outside the seven listed below
            // also return false.
            if (armor == null) return false;
            switch (damageType)
            {
                case DamageType.Pierce: return armor.ImmunityPierce;
                case DamageType.Slash: return armor.ImmunitySlash;
                case DamageType.Crush: return armor.ImmunityCrush;
                case DamageType.Burn: return armor.ImmunityBurn;
                case DamageType.Freeze: return armor.ImmunityFreeze;
                case DamageType.Shock: return armor.ImmunityShock;
                case DamageType.Corrode: return armor.ImmunityCorrode;
                default: return false;
            }
        }

        /// <summary>True if another equipped item already gives the proficiency this item would.</summary>
        public bool HasDuplicateProficiencies(Equippable equippable)
        {
            // A null item never has a duplicate.
            if (equippable == null) return false;
            foreach (Item item in CurrentItems)
            {
                Equippable other = item as Equippable;
                // Items match by EquipmentType. The item itself is skipped, so one equipped dagger
                // alone gives false, while two daggers give true for either.
                if (other != null && other != equippable && other.EquipmentType == equippable.EquipmentType) return true;
            }
            return false;
        }

        /// <summary>The equipped items: the worn ones and those in every weapon set.</summary>
        public IEnumerator<Equippable> GetEnumerator()
        {
            foreach (Item item in CurrentItems)
            {
                Equippable equippable = item as Equippable;
                // Entries of CurrentItems that are not Equippable are skipped.
                if (equippable != null) yield return equippable;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public int GetItemCount(ItemGameData itemData)
        {
            int count = 0;
            // Counts through this component's own enumeration, so only Equippable items are tested
            // against itemData.
            foreach (Equippable equippable in this) if (equippable.IsInstanceOf(itemData)) count++;
            return count;
        }

        public bool IsSlotLocked(EquipmentSlot slot) { return m_lockedSlots.Contains(slot); }

        public bool ShouldGrimoireBeDisplayed()
        {
            Equippable grimoire = CurrentItems.GrimoireOrTrinket;
            // A grimoire is shown only while the secondary weapon slot is empty.
            return grimoire != null && grimoire.IsGrimoire && CurrentItems.SecondaryWeapon == null;
        }

        /// <summary>
        /// Returns the item that was replaced, which may be null. If the equip is refused, it
        /// returns the argument itself, so the caller keeps ownership either way.
        /// </summary>
        public Equippable Equip(Equippable item, EquipmentSlot slot, int weaponSetIndex, EquipFlags flags)
        {
            // Equipping nothing takes the slot's item off and hands it back (MirrorEquipment discards this way).
            if (item == null) return UnEquip(slot) as Equippable;
            // The Forced flag bypasses both the slot lock and the item's own CanEquip check.
            if ((flags & EquipFlags.Forced) == 0 && (IsSlotLocked(slot) || !item.CanEquip(gameObject, slot))) return item;
            // The current occupant is read before anything changes, so the event and the return
            // value see it.
            Equippable old = CurrentItems.GetItemInSlot(slot);
            // For weapon slots, EquipmentSet.EquipItem reports the displaced item itself, and that
            // value replaces old. A negative set index is clamped, so -1 becomes 0.
            if (Equippable.IsWeapon(slot)) old = CurrentItems.EquipItem(item, slot, Mathf.Max(0, weaponSetIndex));
            else
            {
                // For other slots the occupant is removed explicitly before the new item goes in.
                if (old != null) CurrentItems.UnEquipItem(slot, weaponSetIndex);
                CurrentItems.EquipItem(item, slot, weaponSetIndex);
            }
            // Fires only after the set has changed, passing the old and new items.
            RaiseChanged(slot, old, item);
            return old;
        }

        public Equippable Equip(EquippableGameData itemData, EquipmentSlot slot, int weaponSetIndex, EquipFlags flags)
        {
            if (DataObject.IsNullOrEmpty(itemData)) return null;
            // A fresh item is allocated from the data. If the equip is refused, that new item is
            // what comes back to the caller.
            return Equip(ItemManager.AllocateEquippable(itemData, false, null), slot, weaponSetIndex, flags);
        }

        /// <summary>
        /// Uses the currently selected weapon set as the index.
        /// </summary>
        public void EquipDiscard(Equippable item, EquipmentSlot slot, EquipFlags flags) { EquipDiscard(item, slot, CurrentItems.SelectedWeaponSet, flags); }

        public void EquipDiscard(Equippable item, EquipmentSlot slot, int weaponSetIndex, EquipFlags flags)
        {
            // Forced, so the equip is never refused, whatever flags the caller passed.
            Equippable old = Equip(item, slot, weaponSetIndex, flags | EquipFlags.Forced);
            // Equipping the item already in the slot leaves it alive; only a different displaced
            // item is destroyed.
            if (old != null && old != item) old.Destroy();
        }

        public void EquipDiscard(EquippableGameData itemData, EquipmentSlot slot, int weaponSetIndex = 0)
        {
            if (DataObject.IsNullOrEmpty(itemData)) return;
            // The inner overload adds Forced, so EquipFlags.None here still equips.
            EquipDiscard(ItemManager.AllocateEquippable(itemData, false, null), slot, weaponSetIndex, EquipFlags.None);
        }

        public Equippable UnEquip(Equippable item)
        {
            if (item == null) return null;
            EquipmentSlot slot = CurrentItems.GetSlot(item);
            // An item that is not equipped is handed back as it is, and no event is raised.
            if (slot == EquipmentSlot.None) return item;
            // The search below replaces this default with the set whose slot holds the item. For
            // example, a sword in set 1 while set 0 is selected gives weaponSet 1.
            int weaponSet = CurrentItems.SelectedWeaponSet;
            // Only weapon slots lie in the weapon sets (a weapon set throws for any other slot).
            for (int i = 0; Equippable.IsWeapon(slot) && i < CurrentItems.WeaponSets.Length; i++)
                if (CurrentItems.WeaponSets[i] != null && CurrentItems.WeaponSets[i].GetItemInSlot(slot) == item) weaponSet = i;
            // If the set returns nothing, the item itself is reported, so the event and the caller
            // still receive it.
            Equippable removed = CurrentItems.UnEquipItem(slot, weaponSet) ?? item;
            RaiseChanged(slot, removed, null);
            return removed;
        }

        public Item UnEquip(EquipmentSlot slot)
        {
            Equippable old = CurrentItems.GetItemInSlot(slot);
            // An empty slot gives null and raises no event.
            if (old == null) return null;
            // Weapon slots are cleared in the selected weapon set only.
            Equippable removed = CurrentItems.UnEquipItem(slot, CurrentItems.SelectedWeaponSet) ?? old;
            RaiseChanged(slot, removed, null);
            return removed;
        }

        public void SelectWeaponSet(int index, bool enforceRecoveryPenalty)
        {
            // Indexes out of range, or equal to the one already selected, are ignored and raise no
            // event.
            if (index < 0 || index >= WeaponSetCount || index == CurrentItems.SelectedWeaponSet) return;
            Equippable oldPrimary = CurrentItems.PrimaryWeapon;
            CurrentItems.SelectWeaponSet(index);
            // The event reports the switch as a PrimaryWeapon change only and passes
            // enforceRecoveryPenalty through.
            if (OnEquipmentChanged != null)
                OnEquipmentChanged(gameObject, new EquipmentChangedEventArgs(EquipmentSlot.PrimaryWeapon, oldPrimary, CurrentItems.PrimaryWeapon, false, false, enforceRecoveryPenalty));
        }

        public void SelectNextWeaponSet()
        {
            // Checks the other sets in order, wrapping around. With 3 sets and set 2 selected, it
            // checks 0, then 1. With one set the loop never runs, and if every other set is empty
            // nothing changes.
            for (int step = 1; step < WeaponSetCount; step++)
            {
                int index = (CurrentItems.SelectedWeaponSet + step) % WeaponSetCount;
                WeaponSet set = GetWeaponSet(index);
                // A set counts as usable if it holds either weapon.
                if (set != null && (set.PrimaryWeapon != null || set.SecondaryWeapon != null))
                {
                    // Switching this way always enforces the recovery penalty.
                    SelectWeaponSet(index, true);
                    return;
                }
            }
        }

        public void SheatheWeapons(bool sheathe)
        {
            if (!CanSheathe && sheathe) return;
            if (CurrentItems.PrimaryWeapon != null) CurrentItems.PrimaryWeapon.IsSheathed = sheathe;
            if (CurrentItems.SecondaryWeapon != null) CurrentItems.SecondaryWeapon.IsSheathed = sheathe;
        }

        public void ShowSlot(EquipmentSlot slot)
        {
            Equippable item = CurrentItems.GetItemInSlot(slot);
            // Only draws the item out; it never sheathes.
            if (item != null) item.IsSheathed = false;
        }

        /// <summary>Animation event: the item in the slot comes out into view.</summary>
        public void HandleAnimShowSlot(object sender, EquipmentSlot slot) { ShowSlot(slot); }

        /// <summary>Animation event: the weapon leaves the hand.</summary>
        public void HandleAnimMoveFromHand(object sender, EventArgs e) { SheatheWeapons(true); }

        private void RaiseChanged(EquipmentSlot slot, Equippable oldItem, Equippable newItem)
        {
            // Ordinary equip changes pass false for all three flags, unlike SelectWeaponSet.
            if (OnEquipmentChanged != null) OnEquipmentChanged(gameObject, new EquipmentChangedEventArgs(slot, oldItem, newItem, false, false, false));
        }

        #region IPersistentData

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        /// <summary>
        /// These calls create the set through CurrentItems if it does not exist yet.
        /// </summary>
        public void PreSave() { CurrentItems.PreSave(); }
        public void PostLoad() { CurrentItems.PostLoad(); }
        public bool ShouldSave() { return CurrentItems.ShouldSave(); }
        public void Save(BinaryWriter writer) { CurrentItems.Save(writer); }
        public void SaveJson(StringBuilder writer) { CurrentItems.SaveJson(writer); }

        public void Load(BinaryReader reader, int version)
        {
            // Registration with the received version happens before the set reads its data.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            CurrentItems.Load(reader, EquipmentSet.SaveVersion);
        }

        public void LoadJson(JsonTextReader jsonReader) { CurrentItems.LoadJson(jsonReader); }

        #endregion
    }
}
