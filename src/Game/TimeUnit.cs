/*
 * Time units in ascending size, Seconds through Years, starting at zero.
 */
namespace Game
{
	public enum TimeUnit
	{
		Seconds,
		Minutes,
		Hours,
		Days,
		Months,
		Years
	}
}
