/*
 * Text plug-in component for text on a canvas.
 */
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
