/// <summary>
/// AudioTrigger fires off an event when a level finishes loading.
/// </summary>
public class AudioTriggerLevelLoaded : AkTriggerBase
{
	/// <summary>
	/// Calls triggerDelegate with null, and does nothing when no handler is registered.
	/// </summary>
	public void OnLevelLoaded()
	{
		if (triggerDelegate != null)
		{
			triggerDelegate(null);
		}
	}
}
