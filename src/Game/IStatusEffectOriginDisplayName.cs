/*
 * Lets a type supply the name shown when it originates an effect.
 */
namespace Game
{
	public interface IStatusEffectOriginDisplayName
	{
		string GetNameAsEffectOrigin();
	}
}
