/*
 * Hit outcomes run from Miss to Crit; None comes last, so the default value is Miss.
 */
namespace Game.GameData
{
	public enum HitType
	{
		Miss,
		Graze,
		Hit,
		Crit,
		None
	}
}
