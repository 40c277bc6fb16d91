/*
 * Lists the ways a progression unlocks, with AutoGrant as the zero default.
 */
namespace Game.GameData
{
	public enum ProgressionUnlockStyle
	{
		[System.ComponentModel.Description("Auto Grant")]
		AutoGrant,

		Unlock,
		IncreaseModifiers
	}
}
