/*
 * Base of the audio components that sit beside an AudioEmitter and drive its sounds (an ambient
 * event loads its sound bank while its object exists).
 */
namespace Onyx
{
	public abstract class AudioEvent : OnyxBehavior
	{
	}
}
