/*
 * Callback that picks a compression level from a file's local path and its name inside the
 * archive.
 */
using Ionic.Zlib;
namespace Ionic.Zip
{
	public delegate CompressionLevel SetCompressionCallback(string localFileName, string fileNameInArchive);
}
