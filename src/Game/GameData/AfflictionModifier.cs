/*
 * Affliction adjustments with spaced labels, None at zero.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AfflictionModifier
	{
		None,
		[Description("Upgrade On Crit")]
		UpgradeOnCrit,
		[Description("Downgrade On Graze")]
		DowngradeOnGraze,
		/// <summary>
		/// Not marked Flags, yet its value 3 equals UpgradeOnCrit (1) | DowngradeOnGraze (2).
		/// </summary>
		[Description("Upgrade On Crit And Downgrade On Graze")]
		UpgradeOnCritAndDowngradeOnGraze
	}
}
