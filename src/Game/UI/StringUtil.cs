/*
 * Separators used when the interface builds text.
 */
namespace Game.UI
{
	public static class StringUtil
	{
		public const string FORWARD_SLASH = "/";
	}
}
