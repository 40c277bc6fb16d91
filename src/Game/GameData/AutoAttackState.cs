/*
 * Auto-attack states; Count equals 3, the number of real states.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AutoAttackState
	{
		Off,
		[Description("Auto Attack")]
		AutoAttack,
		On,
		Count
	}
}
