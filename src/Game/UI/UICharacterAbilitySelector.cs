/*
 * Fills a list of icon clones with the abilities the selected character can use for scripts,
 * optionally narrowed by a script filter expression. It rebuilds whenever the parent selection or
 * the filter changes. Clicking a clone raises OnAbilitySelected with that clone's ability data.
 */
using System.Collections.Generic;
using Game.GameData;
using OEIFormats.FlowCharts;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterAbilitySelector : UIParentSelectorListenerPopulator<CharacterStats>
	{
		public delegate void AbilitySelectionCallback(object sender, GenericAbilityGameData abilityData);

		private ConditionalExpression m_filterExpression;

		public event AbilitySelectionCallback OnAbilitySelected;

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			Reload();
		}

		public void SetAbilityFilter(ConditionalExpression filter)
		{
			m_filterExpression = filter;
			Reload();
		}

		protected override void InitClone(GameObject clone)
		{
			// Each clone gets the click handler once, here, instead of on every Reload.
			UIEventListener.Get(clone).onClick += OnChildClick;
		}

		private void OnChildClick(GameObject go)
		{
			UIIconDisplay iconDisplay = ComponentUtils.GetComponent<UIIconDisplay>(go);
			if (this.OnAbilitySelected != null)
			{
				// The clone's tooltippable object is cast with as, so listeners get null if it is
				// not a GenericAbilityGameData.
				this.OnAbilitySelected(this, iconDisplay.Tooltippable as GenericAbilityGameData);
			}
		}

		public void Reload()
		{
			Populate();
			if (!(ParentSelector.SelectedObject == null) && !(ParentSelector.SelectedObject.AbilityList == null))
			{
				// Registers the selected character under the owner ID before any filter is
				// evaluated.
				InstanceID.AddSpecialObjectID(ParentSelector.SelectedObject.gameObject, SpecialCharacterInstanceID.OwnerGuid);
				List<GenericAbility> abilities = ParentSelector.SelectedObject.AbilityList.Abilities;
				int cloneIndex = 0;
				for (int i = 0; i < abilities.Count; i++)
				{
					GenericAbility ability = abilities[i];
					if (!ParentSelector.SelectedObject.CanUseAbilityForScript(ability))
					{
						continue;
					}
					// Registers the ability before the filter is evaluated. The filter is given no
					// ability argument of its own.
					SpecialGameDataID.Add(ability.GenericAbilityData, SpecialGameDataID.SpecialGameDataType.InteractionSelected);
					if (m_filterExpression == null || ScriptManager.EvaluateExpression(m_filterExpression))
					{
						// cloneIndex only advances for shown abilities, so abilities that are
						// skipped or filtered out leave no gaps between clones.
						GameObject iconObject = ActivateClone(cloneIndex++);
						UIIconDisplay iconDisplay = iconObject.GetComponent<UIIconDisplay>();
						iconDisplay.Load(ability.GenericAbilityData);
					}
				}
			}
		}
	}
}
