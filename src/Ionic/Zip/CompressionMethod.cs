/*
 * Zip compression methods: None is 0 and Deflate is explicitly 8, leaving 1 to 7 unnamed.
 */
namespace Ionic.Zip
{
	public enum CompressionMethod
	{
		None,
		Deflate = 8
	}
}
