/*
 * Callback that returns the stream to read for a named zip entry.
 */
using System.IO;
namespace Ionic.Zip
{
	public delegate Stream OpenDelegate(string entryName);
}
