/*
 * Attack target kinds: None, single target or AOE, numbered from zero.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AttackTargetCategory
	{
		None,
		[Description("Single Target")]
		SingleTarget,
		AOE
	}
}
