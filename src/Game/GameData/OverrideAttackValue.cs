/*
 * Chooses which attack an override uses, with None as the zero default.
 */
namespace Game.GameData
{
    public enum OverrideAttackValue 
    {
        None,
        Primary,
        Secondary,
        [System.ComponentModel.Description("Full Attack")]
        FullAttack
    }
}
