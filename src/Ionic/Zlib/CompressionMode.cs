/*
 * Whether a zlib stream compresses or decompresses.
 */
namespace Ionic.Zlib
{
	public enum CompressionMode
	{
		Compress,
		Decompress
	}
}
