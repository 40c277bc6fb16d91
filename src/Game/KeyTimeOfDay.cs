/*
 * Key points of the day; Sunset and Midnight implicitly take 2 and 3.
 */
namespace Game
{
	public enum KeyTimeOfDay
	{
		Dawn = 0,
		Noon = 1,
		Sunset,
		Midnight
	}
}
