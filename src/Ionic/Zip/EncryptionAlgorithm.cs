/*
 * Zip encryption kinds with explicit values: None 0, PkzipWeak 1 and Unsupported 4.
 */
namespace Ionic.Zip
{
	public enum EncryptionAlgorithm
	{
		None,
		PkzipWeak = 1,
		Unsupported = 4
	}
}
