/*
 * Additional-attack options, numbered 0 to 2 in declaration order.
 */
namespace Game.GameData
{
	public enum AdditionalAttacksFlags
	{
		None,
		ExcludeStatusEffects,
		Tooltip
	}
}
