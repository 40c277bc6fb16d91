/*
 * Lightning modes running from None at 0 to ThunderAndLightning at 2.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum LightningType
	{
		None,
		Thunder,
		[Description("Thunder And Lightning")]
		ThunderAndLightning
	}
}
