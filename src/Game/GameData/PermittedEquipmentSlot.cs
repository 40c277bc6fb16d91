/*
 * Lists the equipment slots an item may occupy, with None (0) as the default. Rings and weapons
 * each offer separate choices: any hand or slot, or a specific one.
 */
namespace Game.GameData
{
    public enum PermittedEquipmentSlot
    {
        None,
        Head,
        Neck,
        Cape,
        Armor,
        [System.ComponentModel.Description("Ring Any Hand")]
        RingAnyHand,
        [System.ComponentModel.Description("Ring Right Hand")]
        RingRightHand,
        [System.ComponentModel.Description("Ring Left Hand")]
        RingLeftHand,
        Hand,
        Feet,
        Waist,
        GrimoireOrTrinket,
        [System.ComponentModel.Description("Any Weapon")]
        AnyWeapon,
        [System.ComponentModel.Description("Primary Weapon Only")]
        PrimaryWeaponOnly,
        [System.ComponentModel.Description("Secondary Weapon Only")]
        SecondaryWeaponOnly,
        [System.ComponentModel.Description("Both Primary And Secondary")]
        BothPrimaryAndSecondary,

        /// <summary>
        /// Pet and Prop follow the weapon choices implicitly at 16 and 17, so slots added above
        /// them would renumber both.
        /// </summary>
        Pet,
        Prop,
    }
}
