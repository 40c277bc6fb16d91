/*
 * Callback that writes a named entry's content to the given stream.
 */
using System.IO;
namespace Ionic.Zip
{
	public delegate void WriteDelegate(string entryName, Stream stream);
}
