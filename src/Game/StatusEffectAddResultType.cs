/*
 * Outcomes of adding a status effect; an unset value reads Invalid.
 */
namespace Game
{
	public enum StatusEffectAddResultType
	{
		Invalid,
		Merged,
		Success,
		ResistedPartially,
		ResistedCompletely,
		CancelledOut,
		StackTooHigh,
		FailedRequirement,
		Stacked
	}
}
