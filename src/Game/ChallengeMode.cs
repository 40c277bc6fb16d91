/*
 * The challenge modes the ChallengeMode command toggles.
 */
namespace Game
{
	public enum ChallengeMode
	{
		Expert,
		TrialOfIron,
	}
}
