/*
 * Which cooldown a flow chart player shares with others: GLOBAL shares the one cooldown of all.
 */
namespace Game
{
	public enum CooldownGroupType
	{
		GLOBAL,
	}
}
