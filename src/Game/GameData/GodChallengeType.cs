/*
 * Four challenge kinds with implicit values 0 to 3; None is the default.
 */
namespace Game.GameData
{
	public enum GodChallengeType
	{
		None,
		Misc,
		God,
		Default
	}
}
