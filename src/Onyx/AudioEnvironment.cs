/*
 * A trigger volume with its own acoustics (a cave, a hall): emitters inside it send their sound
 * to the environment's effect bus. The larger priority wins where volumes overlap.
 */
namespace Onyx
{
	public class AudioEnvironment : OnyxBehavior
	{
		public string auxBusName = string.Empty;
		public int priority;
	}
}
