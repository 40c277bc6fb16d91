/*
 * Populator that adds no members of its own to UIPopulator.
 */
using Game.GameData;

namespace Game.UI
{
	public class UIBarDividerPopulator : UIPopulator
	{

	}
}
