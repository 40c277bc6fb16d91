using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A selector listener that receives a Topic Game Data and attempts to apply its Circular Icon to a sprite.
	/// </summary>
	public class UITopicGameDataIconGetter : UIParentSelectorListener<TopicGameData>
	{
		private UISprite m_sprite;

		/// <inheritdoc/>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_sprite = GetComponent<UISprite>();
		}

		/// <inheritdoc/>
		protected override void NotifySelectionChanged(TopicGameData selection)
		{
			base.NotifySelectionChanged(selection);
			if (selection != null && !string.IsNullOrEmpty(selection.CircularIcon))
			{
				selection.GetCircularSpriteIcon().CopyDataToSprite(m_sprite);
				m_sprite.alpha = 1f;
			}
			else
			{
				m_sprite.alpha = 0f;
			}
		}
	}
}
