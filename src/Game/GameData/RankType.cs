/*
 * Lists four rank kinds, and Default is 0, so it is also the default value.
 */
namespace Game.GameData
{
    public enum RankType
    {
		Default,
		Good,
		Bad,
		Mixed
	}
}
