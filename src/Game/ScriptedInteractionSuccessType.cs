/*
 * Interaction outcomes; Failure is zero, so an unset result reads Failure.
 */
namespace Game
{
	public enum ScriptedInteractionSuccessType
	{
		Failure,
		Success,
		PartialSuccess,
		CompleteSuccess
	}
}
