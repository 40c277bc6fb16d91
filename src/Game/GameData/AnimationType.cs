/*
 * Animation categories, with None as the zero default value.
 */
namespace Game.GameData
{
	public enum AnimationType
	{
		None,
		Attack,
		Reload,
		Ambient
	}
}
