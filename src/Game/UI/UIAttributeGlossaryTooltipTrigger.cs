using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A component that enables a tooltip for an Attribute Value to be triggered.
	/// </summary>
	public class UIAttributeGlossaryTooltipTrigger : UIParentSelectorListener<AttributeGameData>
	{
		/// <summary>
		/// The widget to anchor the tooltip to.
		/// </summary>
		[SerializeField]
		[Tooltip("The widget to anchor the tooltip to.")]
		private GameObject m_widgetGameObject;

		/// <summary>
		/// Use this to manually set the attribute to be displayed, rather than relying on the underlying <see cref="UIParentSelectorListener"/> behavior on this component.
		/// </summary>
		[SerializeField]
		[Tooltip("Use this to manually set the attribute to be displayed, rather than relying on the underlying UIParentSelectorListener behavior on this component.")]
		private AttributeGameDataReference m_attributeOverride = new AttributeGameDataReference();

		private IUIWidget m_widget;

		/// <inheritdoc/>
		protected override void OnyxStart()
		{
			base.OnyxStart();
			// Only do the parent selector checking stuff if we're not overriding the attribute to display
			if (m_attributeOverride.IsEmpty() && (ParentSelector == null
				|| ParentSelector.SelectedObject.IsEmpty()
				|| ParentSelector.SelectedObject.GlossaryEntry.IsEmpty()))
			{
				// No parent selector or the selected attribute has no glossary entry, so disable the button
				var button = GetComponent<UIIsButton>();
				if (button)
				{
					button.SetEnabled(false);
				}
			}

			if (m_widgetGameObject)
			{
				m_widget = m_widgetGameObject.GetComponent<IUIWidget>();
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
				if (!m_attributeOverride.IsEmpty())
				{
					UIAbilityTooltip.GlobalShow(m_widget, new IAbilityTooltipContent[] { m_attributeOverride.GlossaryEntry });
				}
				else if (!ParentSelector.SelectedObject.GlossaryEntry.IsEmpty())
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
