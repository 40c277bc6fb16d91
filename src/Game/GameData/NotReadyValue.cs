/*
 * Lists reasons something is not ready, with None (0) meaning no reason. Most values carry display
 * text from Description, and Count closes the list.
 */
using System;

namespace Game.GameData
{
    public enum NotReadyValue
    {
        None = 0,
        
        [System.ComponentModel.Description("Already Activated")]
        AlreadyActivated = 1,
        
        [System.ComponentModel.Description("In Recovery")]
        InRecovery = 2,
        
        [System.ComponentModel.Description("At Max Per")]
        AtMaxPer = 3,
        
        [System.ComponentModel.Description("Only In Combat")]
        OnlyInCombat = 4,
        
        [System.ComponentModel.Description("Failed Prerequisite")]
        FailedPrerequisite = 5,
        
        [System.ComponentModel.Description("Not While Moving")]
        NotWhileMoving = 6,
        
        [System.ComponentModel.Description("Grimoire Cooldown")]
        GrimoireCooldown = 7,
        
        [System.ComponentModel.Description("Not Enough Accrued Resource")]
        NotEnoughAccruedResource = 8,
        
        [System.ComponentModel.Description("No Grimoire")]
        NoGrimoire = 9,
        
        [System.ComponentModel.Description("Not Initialized")]
        NotInitialized = 10,
        
        Dead = 11,
        
        [System.ComponentModel.Description("Only Outside Combat")]
        OnlyOutsideCombat = 12,
        
        [System.ComponentModel.Description("In Modal Recovery")]
        InModalRecovery = 13,

        [System.ComponentModel.Description("In Stealth")]
        InStealth = 14,

        /// <summary>
        /// From here on the values are implicit, so Invisible is 15, Disabled is 16, and so on up
        /// to NoAction at 21. Inserting a member above any of them renumbers every later one, which
        /// changes what stored integers mean.
        /// </summary>
        Invisible,

        Disabled,

        [System.ComponentModel.Description("Not Enough Power Pool")]
        NotEnoughPowerPool,

        [System.ComponentModel.Description("Invalid Weapons Equipped")]
        InvalidWeaponsEquipped,

        [System.ComponentModel.Description("Invalid Level")]
        InvalidLevel,

        [System.ComponentModel.Description("Not Your Turn")]
        NotYourTurn,

        [System.ComponentModel.Description("No Action")]
        NoAction,

        /// <summary>
        /// Count comes out as 22, which equals the number of members before it because the
        /// numbering runs unbroken from 0. It must stay last for that to keep holding when members
        /// are added.
        /// </summary>
        Count,
    }
}
