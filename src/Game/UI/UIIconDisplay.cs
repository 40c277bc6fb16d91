/*
 * Shows one thing with an icon (an ability, an injury...) on its sprite, with its name, and the
 * thing's tooltip while hovered.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIIconDisplay : OnyxBehavior
	{
		public UISprite Icon;
		public TMP_Text NameLabel;

		public object Tooltippable { get; private set; }

		public void Load(object content)
		{
			Tooltippable = content;
			if (Icon == null)
				Icon = GetComponentInChildren<UISprite>(true);
			if (Icon)
				InGameHUD.SetWidgetIcon(null, Icon, content as IIcon);
			if (NameLabel)
				NameLabel.text = content is IDisplayName ? IDisplayNameUtilities.GetName((IDisplayName)content) : string.Empty;
		}

		private void OnTooltip(bool show)
		{
			IAbilityTooltipContent content = Tooltippable as IAbilityTooltipContent;
			if (show && content != null && Icon)
				UIAbilityTooltip.GlobalShow(Icon, content);
			else if (!show)
				UIAbilityTooltip.GlobalHide();
		}
	}
}
