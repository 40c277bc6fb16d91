/*
 * Serializable description of a character's starting equipment. It holds four weapon sets, one
 * reference per armour and accessory slot, each paired with a NoDrop flag, and three alternate
 * appearance references that have no flag. Every slot reference is created at construction, so
 * none starts null, but the weapon set array can be null or the wrong length. ValidateArraySize
 * brings that array to exactly four entries and keeps existing ones by position.
 * FormerlySerializedAs lets data saved under the name WeaponSets still load into the array.
 */
namespace Game
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using GameData;
    using Onyx;
    using UnityEngine;
    using UnityEngine.Serialization;
    using Debug = System.Diagnostics.Debug;

    /// <summary>
    /// A representation of the weapon data stored within a scene.
    /// </summary>
    [Serializable]
    public class EquipmentSetReferences
    {
        /// <summary>
        /// Weapon set references.
        /// </summary>
        [FormerlySerializedAs("WeaponSets")]
        public WeaponSetReferences[] WeaponSetReferences;

        /// <summary>
        /// Head reference.
        /// </summary>
        public bool HeadNoDrop;
        /// <summary>
        /// Each slot pairs the NoDrop flag declared just above it with its reference. They are
        /// separate fields, and no code here ties them together.
        /// </summary>
        public EquippableGameDataReference HeadReference = new EquippableGameDataReference();

        /// <summary>
        /// Neck reference.
        /// </summary>
        public bool NeckNoDrop;
        public EquippableGameDataReference NeckReference = new EquippableGameDataReference();

        /// <summary>
        /// Cape.
        /// </summary>
        public bool CapeNoDrop;
        public EquippableGameDataReference CapeReference = new EquippableGameDataReference();

        /// <summary>
        /// Chest reference.
        /// </summary>
        public bool ChestNoDrop;
        public EquippableGameDataReference ChestReference = new EquippableGameDataReference();

        /// <summary>
        /// Hands reference.
        /// </summary>
        public bool HandsNoDrop;
        public EquippableGameDataReference HandsReference = new EquippableGameDataReference();

        /// <summary>
        /// Ring references.
        /// </summary>
        public bool RightHandRingNoDrop;
        /// <summary>
        /// Rings use two independent slots, each with its own flag.
        /// </summary>
        public EquippableGameDataReference RightHandRingReference = new EquippableGameDataReference();
        public bool LeftHandRingNoDrop;
        public EquippableGameDataReference LeftHandRingReference = new EquippableGameDataReference();

        /// <summary>
        /// Feet reference.
        /// </summary>
        public bool FeetNoDrop;
        public EquippableGameDataReference FeetReference = new EquippableGameDataReference();

        /// <summary>
        /// Waist/Belt reference.
        /// </summary>
        public bool WaistNoDrop;
        public EquippableGameDataReference WaistReference = new EquippableGameDataReference();

        /// <summary>
        /// Grimoire reference.
        /// </summary>
        public bool GrimoireNoDrop;
        public EquippableGameDataReference GrimoireReference = new EquippableGameDataReference();

        /// <summary>
        /// Pet follows the same flag-and-reference pattern.
        /// </summary>
        public bool PetNoDrop;
        public EquippableGameDataReference PetReference = new EquippableGameDataReference();

        /// <summary>
        /// Alternate Head reference.
        /// </summary>
        public EquippableGameDataReference AlternateHeadReference = new EquippableGameDataReference();

        /// <summary>
        /// Alternate Cape reference.
        /// </summary>
        public EquippableGameDataReference AlternateCapeReference = new EquippableGameDataReference();

        /// <summary>
        /// Alternate Chest reference.
        /// </summary>
        public EquippableGameDataReference AlternateChestReference = new EquippableGameDataReference();

        /// <summary>
        /// Sanity check our arrays to make sure they are the right size.
        /// </summary>
        public void ValidateArraySize()
        {
            // Runs only when the array is missing or not exactly four long. An array of four is
            // left untouched even if some entries are null.
            if (WeaponSetReferences == null || WeaponSetReferences.Length != 4)
            {
                var newArray = new WeaponSetReferences[4];

                // ii lives outside both loops, so filling resumes where copying stopped. Example:
                // an old array of length 2 copies indices 0 and 1, then new sets are created at 2
                // and 3. An array of length 6 copies 0 to 3 and drops the last two.
                int ii = 0;
                if (WeaponSetReferences != null)
                {
                    for (; ii < Mathf.Min(newArray.Length, WeaponSetReferences.Length); ++ii)
                        newArray[ii] = WeaponSetReferences[ii];
                }

                for (; ii < newArray.Length; ++ii)
                    newArray[ii] = new WeaponSetReferences();

                WeaponSetReferences = newArray;
            }
        }
    }
}
