/*
 * Lists kinds of party member, with Undefined as the zero default; AnimalCompanion and
 * ControlledEnemy carry display text.
 */
namespace Game.GameData
{
    public enum PartyMemberType 
    {
        Undefined,
        Primary,
        [System.ComponentModel.Description("Animal Companion")]
        AnimalCompanion,
        Summon,
        Pet,
        [System.ComponentModel.Description("Controlled Enemy")]
        ControlledEnemy,
	}
}
