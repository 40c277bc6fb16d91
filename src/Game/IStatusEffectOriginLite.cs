/*
 * Minimal effect origin: a display name, an icon and a self target.
 */
namespace Game
{
	public interface IStatusEffectOriginLite : IDisplayName, IIcon
	{
		FormattableTarget GetSelfTarget();
	}
}
