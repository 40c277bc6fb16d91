/*
 * The kind of area a loading screen's tips belong to.
 */
namespace Game.GameData
{
	public enum LoadingScreenType
	{
		None,
	}
}
