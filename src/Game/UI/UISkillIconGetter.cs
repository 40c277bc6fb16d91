using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A wrapper component for a UISprite which sets its sprite based on an IHasIcon selection.
	/// </summary>
	[ClassTooltip("Displays the Icon of the selected Skill.")]
	[RequireComponent(typeof(UISprite))]
	public class UISkillIconGetter : UIParentSelectorListener<SkillGameData>
	{
		private UISprite m_sprite;

		/// <inheritdoc/>
		protected override void NotifySelectionChanged(SkillGameData selection)
		{
			base.NotifySelectionChanged(selection);

			if (m_sprite == null)
			{
				m_sprite = GetComponent<UISprite>();
			}

			selection.GetSpriteIcon().CopyDataToSprite(m_sprite);
		}
	}
}
