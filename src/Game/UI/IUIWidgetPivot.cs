/*
 * Where a widget's anchor point sits on it; the same names as the UI toolkit's UIWidget.Pivot,
 * which converts to and from it by name.
 */
namespace Game.UI
{
	public enum IUIWidgetPivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}
}
