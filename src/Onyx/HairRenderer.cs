/*
 * Draws a character's hair. Rendering isn't part of this build; the component exists so scenes
 * and the script execution order can name it.
 */
namespace Onyx
{
	public class HairRenderer : OnyxBehavior
	{
	}
}
