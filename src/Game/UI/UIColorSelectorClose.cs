/*
 * Hooks the button on this object in Start, so that clicking it hides the assigned color selector
 * line.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIColorSelectorClose : MonoBehaviour
	{
		private UIMultiSpriteImageButton m_Button;

		public UIColorSelectorLine SelectorLine;

		private void Start()
		{
			m_Button = GetComponent<UIMultiSpriteImageButton>();
			m_Button.onClick += OnButtonClick;
		}

		private void OnButtonClick(GameObject sender)
		{
			SelectorLine.Hide();
		}
	}
}
