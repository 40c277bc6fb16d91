/*
 * As in Zip64Option, Default and Never share 0, AsNecessary is 1 and Always is 2.
 */
namespace Ionic.Zip
{
	public enum ZipOption
	{
		Default,
		Never = 0,
		AsNecessary,
		Always
	}
}
