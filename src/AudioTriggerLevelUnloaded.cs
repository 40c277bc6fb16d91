/// <summary>
/// AudioTrigger fires off an event when a level finishes unloading.
/// </summary>
public class AudioTriggerLevelUnloaded : AkTriggerBase
{
	/// <summary>
	/// Calls triggerDelegate with a null argument, and skips the call when no handler is
	/// registered.
	/// </summary>
	public void OnLevelUnloaded()
	{
		if (triggerDelegate != null)
		{
			triggerDelegate(null);
		}
	}
}
