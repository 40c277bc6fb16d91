/*
 * Lists party membership states with explicit values 0 to 4, where NotInParty is the default, and
 * most carry Description display text.
 */
namespace Game.GameData
{
    public enum PartyMemberStatus
    {
        [System.ComponentModel.Description("Not In Party")]
        NotInParty = 0,
        Active = 1,
        [System.ComponentModel.Description("Inactive Available")]
        InactiveAvailable = 2,
        [System.ComponentModel.Description("Inactive On Adventure")]
        InactiveOnAdventure = 3,
        /// <summary>
        /// ActiveNotControllable is 4, so it is not numbered next to Active (1).
        /// </summary>
        [System.ComponentModel.Description("Active Not Controllable")]
        ActiveNotControllable = 4,
    }
}
