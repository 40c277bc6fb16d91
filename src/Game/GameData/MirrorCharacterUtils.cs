/*
 * Makes one character look like another: copies the appearance settings (body, head, hair, colours
 * and overrides) and equips copies of the other's gear, for summoned copies of a character and for
 * the paperdoll and character creation previews.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    /// <summary>
    /// Makes one character a look-alike of another: MirrorAppearance equips the target with copies
    /// of the source's gear through the private LoadEquipment, then copies the appearance settings
    /// with CopyAppearance and regenerates the target. Each loader finds the target's Equipment and
    /// fills it slot by slot through EquipDiscard. A target without Equipment, or a null source,
    /// leaves that loader's work undone. Weapons are kept apart from the other slots and handled
    /// per weapon set, so a caller can copy the look without the arms.
    /// </summary>
    public static class MirrorCharacterUtils
    {
        /// <summary>Turns target into a look-alike of source: same appearance and armour, and the weapons too when asked.</summary>
        public static void MirrorAppearance(GameObject target, GameObject source, bool copyWeapons)
        {
            NPCAppearance targetAppearance = ComponentUtils.GetComponent<NPCAppearance>(target);
            NPCAppearance sourceAppearance = ComponentUtils.GetComponent<NPCAppearance>(source);
            Equipment sourceEquipment = ComponentUtils.GetComponent<Equipment>(source);
            if (sourceEquipment != null)
            {
                // Gear is copied even when either character lacks an NPCAppearance; the appearance
                // copy below is skipped on its own terms.
                LoadEquipment(target, sourceEquipment.CurrentItems, copyWeapons);
            }
            if (targetAppearance != null && sourceAppearance != null)
            {
                CopyAppearance(targetAppearance, sourceAppearance);
                // Regenerate runs only once every field has been copied, so it works from the
                // complete set of settings.
                targetAppearance.Regenerate();
            }
        }

        public static void CopyAppearance(NPCAppearance target, NPCAppearance source)
        {
            if (target == null || source == null)
            {
                return;
            }
            target.gender = source.gender;
            target.RacialBodyType = source.RacialBodyType;
            // Each head, hair and facial hair piece is built anew from the source's piece and its
            // body piece, so the target gets its own piece rather than the source's.
            target.headAppearance = new AppearancePiece(source.headAppearance, source.headAppearance.bodyPiece);
            target.hairAppearance = new AppearancePiece(source.hairAppearance, source.hairAppearance.bodyPiece);
            target.facialHairAppearance = new AppearancePiece(source.facialHairAppearance, source.facialHairAppearance.bodyPiece);
            target.hasHead = source.hasHead;
            target.hasHair = source.hasHair;
            target.hasFacialHair = source.hasFacialHair;
            target.skinOverride = source.skinOverride;
            target.skinPathOverride = source.skinPathOverride;
            target.nudeModelOverride = source.nudeModelOverride;
            target.nudeAppearanceOverride = source.nudeAppearanceOverride;
            target.skinColor = source.skinColor;
            target.skinColor2 = source.skinColor2;
            target.hairColor = source.hairColor;
            target.hairColor2 = source.hairColor2;
            target.eyeColor = source.eyeColor;
            target.primaryColor = source.primaryColor;
            target.secondaryColor = source.secondaryColor;
        }

        /// <summary>Equips the target with copies of everything in the set, every weapon set included.</summary>
        public static void LoadEquipment(GameObject target, EquipmentSet source)
        {
            // This public overload always copies weapons; MirrorAppearance calls the private one
            // directly so it can pass its own copyWeapons.
            LoadEquipment(target, source, true);
        }

        private static void LoadEquipment(GameObject target, EquipmentSet source, bool copyWeapons)
        {
            Equipment equipment = ComponentUtils.GetComponent<Equipment>(target);
            if (equipment == null || source == null)
            {
                return;
            }
            // The array index is cast straight to EquipmentSlot, so Slots must be in enum order:
            // Slots[0] goes to (EquipmentSlot)0. Empty slots are skipped, leaving the target's
            // item there as it is.
            for (int slot = 0; slot < source.Slots.Length; slot++)
            {
                // Weapon slots are left out here because weapons are copied per weapon set below.
                if (source.Slots[slot] != null && !Equippable.IsWeapon((EquipmentSlot)slot))
                {
                    equipment.EquipDiscard(source.Slots[slot].EquippableGameData, (EquipmentSlot)slot);
                }
            }
            // With copyWeapons false, the target's own weapons are left untouched, since the loop
            // above skips every weapon slot.
            if (copyWeapons)
            {
                // The set index is passed on unchanged, so the source's set 1 fills the target's
                // set 1. A null set or a null weapon is skipped, leaving that target slot as it
                // was.
                for (int set = 0; set < source.WeaponSets.Length; set++)
                {
                    if (source.WeaponSets[set] != null)
                    {
                        if (source.WeaponSets[set].PrimaryWeapon != null) equipment.EquipDiscard(source.WeaponSets[set].PrimaryWeapon.EquippableGameData, EquipmentSlot.PrimaryWeapon, set);
                        if (source.WeaponSets[set].SecondaryWeapon != null) equipment.EquipDiscard(source.WeaponSets[set].SecondaryWeapon.EquippableGameData, EquipmentSlot.SecondaryWeapon, set);
                    }
                }
            }
        }

        /// <summary>Equips the target with the items an equipment set's data lists, weapon sets included.</summary>
        public static void LoadEquipment(GameObject target, EquipmentSetData data)
        {
            Equipment equipment = ComponentUtils.GetComponent<Equipment>(target);
            if (equipment == null || DataObject.IsNullOrEmpty(data))
            {
                return;
            }
            // Unlike the EquipmentSet overload, every field is passed on without a null check.
            // Chest fills the Armor slot, and each hand's ring fills the ring slot on its own
            // side.
            equipment.EquipDiscard(data.Head, EquipmentSlot.Head);
            equipment.EquipDiscard(data.Neck, EquipmentSlot.Neck);
            equipment.EquipDiscard(data.Cape, EquipmentSlot.Cape);
            equipment.EquipDiscard(data.Chest, EquipmentSlot.Armor);
            equipment.EquipDiscard(data.Hands, EquipmentSlot.Hands);
            equipment.EquipDiscard(data.RightHandRing, EquipmentSlot.RightRing);
            equipment.EquipDiscard(data.LeftHandRing, EquipmentSlot.LeftRing);
            equipment.EquipDiscard(data.Feet, EquipmentSlot.Feet);
            equipment.EquipDiscard(data.Waist, EquipmentSlot.Waist);
            equipment.EquipDiscard(data.GrimoireOrTrinket, EquipmentSlot.GrimoireOrTrinket);
            equipment.EquipDiscard(data.Pet, EquipmentSlot.Pet);
            if (data.WeaponSets != null)
            {
                // As above, the data's set index becomes the target's weapon set index.
                for (int set = 0; set < data.WeaponSets.Length; set++)
                {
                    equipment.EquipDiscard(data.WeaponSets[set].PrimaryWeapon, EquipmentSlot.PrimaryWeapon, set);
                    equipment.EquipDiscard(data.WeaponSets[set].SecondaryWeapon, EquipmentSlot.SecondaryWeapon, set);
                }
            }
        }

        /// <summary>Gives the target copies of the props (held items such as a mug or a torch) the source holds.</summary>
        public static void LoadProps(GameObject target, Equipment source)
        {
            Equipment equipment = ComponentUtils.GetComponent<Equipment>(target);
            if (equipment == null || source == null)
            {
                return;
            }
            // Only the two prop slots are copied; an empty prop on the source leaves the target's
            // prop in place.
            if (source.CurrentItems.PrimaryProp != null) equipment.EquipDiscard(source.CurrentItems.PrimaryProp.EquippableGameData, EquipmentSlot.PrimaryProp);
            if (source.CurrentItems.SecondaryProp != null) equipment.EquipDiscard(source.CurrentItems.SecondaryProp.EquippableGameData, EquipmentSlot.SecondaryProp);
        }
    }
}
