/*
 * Every frame, it checks both color selectors and shows this category's sprite only while at least
 * one of them is enabled.
 */
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationColorSelectorCategory : MonoBehaviour
	{
		public UICharacterCreationColorSelector m_leftColorSelector;
		public UICharacterCreationColorSelector m_rightColorSelector;

		private bool m_lastActiveStatus = true;

		private void Update()
		{
			bool anyEnabled = m_leftColorSelector.IsSelectorEnabled() || m_rightColorSelector.IsSelectorEnabled();
			// The flag starts as true, so the sprite is hidden on the first frame where both
			// selectors are disabled. After that, the alpha is written only when the state flips.
			if (anyEnabled != m_lastActiveStatus)
			{
				m_lastActiveStatus = anyEnabled;
				GetComponent<UISprite>().alpha = ((!m_lastActiveStatus) ? 0f : 1f);
			}
		}
	}
}
