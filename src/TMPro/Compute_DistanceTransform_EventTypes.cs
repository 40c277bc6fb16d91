/*
 * Event states of a distance transform computation: Processing or Completed.
 */
namespace TMPro
{
	public enum Compute_DistanceTransform_EventTypes
	{
		Processing,
		Completed
	}
}
