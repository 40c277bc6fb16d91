/*
 * Fills one tooltip entry from ability tooltip content: a display-name label, an icon sprite and a
 * tooltip trigger. Each part is optional and is skipped when it is not assigned.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UITooltipContentElement : OnyxBehavior
	{
		[SerializeField]
		private TMPro.TextMeshPro m_nameLabel;

		[SerializeField]
		private UISprite m_iconSprite;

		[SerializeField]
		private UITooltipContentTrigger m_tooltipTrigger;

		[SerializeField]
		private bool m_useCircleClippedAtlas;

		public void Load(IAbilityTooltipContent content)
		{
			if (m_nameLabel)
			{
				// Null content produces an empty label.
				m_nameLabel.text = content != null ? IDisplayNameUtilities.GetName(content) : string.Empty;
			}

			if (m_iconSprite)
			{
				// The icon is set even when content is null.
				InGameHUD.SetWidgetIcon(null, m_iconSprite, content);
				if (m_useCircleClippedAtlas)
				{
					// Runs after the icon is set, so the circle-clipped counterpart is looked up
					// from whichever atlas that call assigned.
					m_iconSprite.atlas = SingletonBehavior<UIAtlasManager>.Instance.GetCircleClippedAtlas(m_iconSprite.atlas);
				}
			}

			if (m_tooltipTrigger)
			{
				m_tooltipTrigger.SetTooltipContent(content);
			}
		}
	}
}
