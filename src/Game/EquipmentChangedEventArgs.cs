/*
 * Carries one equipment change: the slot, the equippable removed, the one added, and three flags
 * about the kind of change. All values are fixed at construction and exposed through public
 * properties with private setters. The parameterless constructor builds the static Empty instance,
 * so its slot is EquipmentSlot.None, both equippables are null and every flag is false. Every
 * handler given Empty sees that one shared object.
 */
namespace Game
{
    using System;

    using Game.GameData;

    /// <summary>
    /// Event arguments for an equipment change.
    /// </summary>
    public class EquipmentChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Empty EquipmentChangeEvent arguments.
        /// </summary>
        public static readonly EquipmentChangedEventArgs Empty = new EquipmentChangedEventArgs();

        /// <summary>
        /// Initializes a new instance of the EquipmentChangedEventArgs class.
        /// </summary>
        public EquipmentChangedEventArgs() : this(EquipmentSlot.None, null, null, false, false, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EquipmentChangedEventArgs class to specific oldEquippable and newEquippable values.
        /// </summary>
        public EquipmentChangedEventArgs(EquipmentSlot slot, Equippable oldEquippable, Equippable newEquippable, bool isSwappingSummonedWeapon, bool isChangeFormEquip, bool enforceRecoveryPenalty)
        {
            // Values are stored exactly as passed, with no checks, so either equippable may be
            // null, as the parameterless constructor shows.
            this.Slot = slot;
            this.OldEquippable = oldEquippable;
            this.NewEquippable = newEquippable;
            this.IsSwappingSummonedWeapon = isSwappingSummonedWeapon;
            this.IsChangeFormEquip = isChangeFormEquip;
            this.EnforceRecoveryPenalty = enforceRecoveryPenalty;
        }

        /// <summary>
        /// Gets the equipment slot being changed.
        /// </summary>
        public EquipmentSlot Slot { get; private set; }

        /// <summary>
        /// Gets the old equippable.
        /// </summary>
        public Equippable OldEquippable { get; private set; }

        /// <summary>
        /// Gets the new equippable.
        /// </summary>
        public Equippable NewEquippable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether we're swapping a summoned weapon.
        /// </summary>
        public bool IsSwappingSummonedWeapon { get; private set; }

        /// <summary>
        /// Gets a value indicating whether we're in the middle of a change form equip, where
        /// events could be sent multiple times for the same slot
        /// </summary>
        public bool IsChangeFormEquip { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the recover animation should be enforced.
        /// </summary>
        public bool EnforceRecoveryPenalty { get; private set; }
    }
}
