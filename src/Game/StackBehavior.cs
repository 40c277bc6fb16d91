/*
 * Stacking policy choices; AllowStacking is zero, so it is the default.
 */
namespace Game
{
	public enum StackBehavior
	{
		AllowStacking,
		DoNotAllowStacking,
		ForceStacking
	}
}
