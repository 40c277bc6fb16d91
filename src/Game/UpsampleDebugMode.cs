/*
 * Fog upsampling debug views; Off is zero, so debugging defaults off.
 */
namespace Game
{
	public enum UpsampleDebugMode
	{
		Off,
		DepthFog,
		VerticalFog,
		DepthAndVerticalFog
	}
}
