/*
 * Zlib flush modes, numbered from None (0) through Finish (4).
 */
namespace Ionic.Zlib
{
	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}
}
