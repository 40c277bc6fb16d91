/*
 * Drives a collapsible category header in the conditional script list. Clicking it toggles the
 * active state of every item added through AddConditionalSet. Enabling or disabling the header
 * collapses it.
 */
using Game.GameData;
using Onyx;using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class UIBehaviorConditionalScriptGridCategory : UIPopulator
	{
		private bool m_expanded;
		private List<UIBehaviorConditionalScriptGridItem> m_conditionals = new List<UIBehaviorConditionalScriptGridItem>();

		/// <summary>
		/// Setting this applies visibility to the tracked items at once.
		/// </summary>
		private bool Expanded
		{
			get
			{
				return m_expanded;
			}
			set
			{
				m_expanded = value;
				RefreshChildren();
			}
		}

		public UIMultiSpriteImageButton Button;

		protected override void OnyxStart()
		{
			Button.onClick += OnCategoryClicked;
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			Expanded = false;
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			Expanded = false;
		}

		/// <summary>
		/// Replaces the tracking list, so items added before this call are no longer shown or
		/// hidden by this category.
		/// </summary>
		public void Initialize(CustomAIConditionalCategoryGameData conditionalCategory, bool defaultExpand)
		{
			Button.TextLabel.text = conditionalCategory.GetCategoryName();
			m_conditionals = new List<UIBehaviorConditionalScriptGridItem>();
			Expanded = defaultExpand;
		}

		/// <summary>
		/// The new item is tracked but keeps the visibility ActivateClone gave it until Expanded
		/// changes again.
		/// </summary>
		public void AddConditionalSet(CustomAIConditionalScriptSetGameData conditionalScriptData)
		{
			UIBehaviorConditionalScriptGridItem uIBehaviorConditionalScriptGridItem = ActivateClone<UIBehaviorConditionalScriptGridItem>();
			uIBehaviorConditionalScriptGridItem.SetConditionalScript(conditionalScriptData);
			m_conditionals.Add(uIBehaviorConditionalScriptGridItem);
		}

		public void OnCategoryClicked(GameObject go)
		{
			Expanded = !Expanded;
		}

		/// <summary>
		/// Sets each tracked item active or inactive to match Expanded; an empty list does nothing.
		/// </summary>
		public void RefreshChildren()
		{
			if (m_conditionals != null && m_conditionals.Count > 0)
			{
				for (int i = 0; i < m_conditionals.Count; i++)
				{
					m_conditionals[i].gameObject.SetActive(Expanded);
				}
			}
		}
	}
}
