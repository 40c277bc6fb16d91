/*
 * Whether a mod changes gameplay; zero means it does not.
 */
namespace Game
{
	public enum ModLoadType
	{
		DoesNotAffectGameplay,
		AffectsGameplay
	}
}
