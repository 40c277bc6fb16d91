using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A component that enables a tooltip for a Skill Value to be triggered.
	/// </summary>
	public class UISkillGlossaryTooltipTrigger : UIParentSelectorListener<SkillGameData>
	{
		/// <summary>
		/// The widget to anchor the tooltip to.
		/// </summary>
		[SerializeField]
		[Tooltip("The widget to anchor the tooltip to.")]
		private GameObject m_widgetGameObject;

		private IUIWidget m_widget;

		/// <inheritdoc/>
		protected override void OnyxStart()
		{
			base.OnyxStart();
			if (ParentSelector.SelectedObject.GlossaryEntry.IsEmpty())
			{
				var button = GetComponent<UIIsButton>();
				if (button)
				{
					button.SetEnabled(false);
				}
			}
		}

		private void OnTooltip(bool over)
		{
			if (over)
			{
				if (m_widget == null || m_widget as Component == null)
				{
					m_widget = m_widgetGameObject.GetComponentInChildren<IUIWidget>();
				}
				if (!ParentSelector.SelectedObject.GlossaryEntry.IsEmpty())
				{
					UIAbilityTooltip.GlobalShow(m_widget, new IAbilityTooltipContent[] { ParentSelector.SelectedObject.GlossaryEntry });
				}
			}
			else
			{
				UIBaseTooltip.GlobalHide();
			}
		}
	}
}
