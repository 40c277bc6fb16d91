/*
 * The older name of the start point kinds: String is a start point referred to by its name.
 */
namespace Game.UI
{
	public static class StartPointType
	{
		public const StartPoint.PointLocation String = StartPoint.PointLocation.ReferenceByName;
	}
}
