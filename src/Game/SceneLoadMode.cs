/*
 * Scene loading style; NonAdditive is zero and so the default.
 */
namespace Game
{
	public enum SceneLoadMode
	{
		NonAdditive,
		Additive
	}
}
