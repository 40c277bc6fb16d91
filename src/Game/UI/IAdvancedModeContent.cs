/*
 * Content that has more to show in the advanced (detailed) mode of its window.
 */
namespace Game.UI
{
	public interface IAdvancedModeContent
	{
		bool HasAdvancedContent { get; }
	}
}
