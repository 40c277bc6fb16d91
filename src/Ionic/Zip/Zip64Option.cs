/*
 * Default and Never both equal 0, so they compare equal; AsNecessary follows as 1 and Always as 2.
 */
namespace Ionic.Zip
{
	public enum Zip64Option
	{
		Default,
		Never = 0,
		AsNecessary,
		Always
	}
}
