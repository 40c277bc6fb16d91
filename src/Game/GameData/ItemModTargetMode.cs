/*
 * Item mod targets: Self at 0, the default, or Enemy at 1.
 */
namespace Game.GameData
{
	public enum ItemModTargetMode
	{
		Self,
		Enemy
	}
}
