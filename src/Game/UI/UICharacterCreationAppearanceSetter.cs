/*
 * The parts of a character's look that character creation lets the player pick from a list of
 * models or pictures.
 */
using Onyx;

namespace Game.UI
{
	public class UICharacterCreationAppearanceSetter : OnyxBehavior
	{
		public enum AppearanceType
		{
			Head,
			Hair,
			FacialHair,
			Portrait
		}

		public AppearanceType Type;
	}
}
