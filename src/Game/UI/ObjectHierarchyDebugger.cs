/*
 * Turns the on-screen view of the scene's object hierarchy on and off.
 */
namespace Game.UI
{
	public static class ObjectHierarchyDebugger
	{
		public static bool Enabled;
	}
}
