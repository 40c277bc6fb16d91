/*
 * Adds only a UseTime value to the base game-object parameters.
 */
using Onyx;

public class TownieScheduleParams : AIGameObjectParams
{
	public float UseTime;

	public TownieScheduleParams()
	{
	}
}
