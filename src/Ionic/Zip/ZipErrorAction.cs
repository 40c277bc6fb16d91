/*
 * What to do when a zip operation fails: throw, skip, retry, or raise the error event.
 */
namespace Ionic.Zip
{
	public enum ZipErrorAction
	{
		Throw,
		Skip,
		Retry,
		InvokeErrorEvent
	}
}
