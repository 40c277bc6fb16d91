/*
 * AI animation audio event kinds, with None as the zero default.
 */
namespace Game.GameData
{
	public enum AnimationAIAudioEventType
	{
		None,
		Emerge,
		Cower,
		Paralyzed,
		HitReact,
		Stunned,
		Death,
		Standup,
		Knockdown,
		GroundImpact,
		PushedBack,
		PulledForward,
		Jump,
		Gibbed
	}
}
