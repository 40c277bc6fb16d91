/*
 * One colour picker of character creation (skin, hair...). It is enabled when the character being
 * made has colours of its kind to choose from.
 */
using Onyx;

namespace Game.UI
{
	public class UICharacterCreationColorSelector : OnyxBehavior
	{
		public CharacterColorType ColorType;

		public bool IsSelectorEnabled()
		{
			return isActiveAndEnabled;
		}
	}
}
