/*
 * Direction of a zip cipher: Encrypt (0) or Decrypt (1).
 */
namespace Ionic.Zip
{
	internal enum CryptoMode
	{
		Encrypt,
		Decrypt
	}
}
