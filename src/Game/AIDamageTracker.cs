/*
 * Pairs a damage amount with a timestamp in two public fields.
 */
namespace Game
{
	public class AIDamageTracker
	{
		public float Damage;

		public float Timestamp;
	}
}
