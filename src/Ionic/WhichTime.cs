/*
 * Picks which of three file times to use: atime, mtime or ctime.
 */
namespace Ionic
{
	internal enum WhichTime
	{
		atime,
		mtime,
		ctime
	}
}
