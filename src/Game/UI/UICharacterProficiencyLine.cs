/*
 * Shows one chosen proficiency as a line of weapon archetype names. Setting SelectedObject checks
 * that the ability is a proficiency, fires OnSelectedObjectChanged and then redraws through
 * NotifySelectionChanged. A change of the parent selector's character also redraws it.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterProficiencyLine : UIParentSelectorListener<CharacterStats>, ISelectAnObjectMutable<Game.GameData.UnlockableAbility>, ISelectAnObject<Game.GameData.UnlockableAbility>, IMonoBehaviour
	{
		public TMPro.TextMeshPro Name;

		private Game.GameData.UnlockableAbility m_proficiency;
		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public OnyxEvent OnSelectedObjectChanged
		{
			get
			{
				return m_onSelectedObjectChanged;
			}
		}

		public Game.GameData.UnlockableAbility SelectedObject
		{
			get
			{
				return m_proficiency;
			}
			set
			{
				// Any ability without the Proficiency flag throws here, before the stored value
				// changes, so the old proficiency and its listeners stay as they were.
				if (!value.Category.Has(Game.GameData.ProgressionCategoryFlag.Proficiency))
				{
					throw new System.ArgumentException("Can't store non-proficiency UnlockableAbility in UICharacterProficiencyLine.");
				}

				m_proficiency = value;
				OnSelectedObjectChanged.Trigger();
				// Redraws at once instead of waiting for the parent selector to change; Refresh
				// ignores the character passed in.
				NotifySelectionChanged(ParentSelector.SelectedObject);
			}
		}

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			Refresh();
		}

		private void Refresh()
		{
			if (SelectedObject != null)
			{
				// The cast throws if the ability's AddAbility is not GenericAbilityGameData.
				var statuses = ((Game.GameData.GenericAbilityGameData)SelectedObject.AddAbility).StatusEffects;
				for (int i = 0; i < statuses.Count; ++i)
				{
					var weaponType = statuses[i].WeaponTypeValue.GetWeaponTypeGameDataObject();
					// The first status effect overwrites the label and each later one appends
					// after a comma, so effects with archetypes A and B read "A,B".
					Name.text = (i == 0 ? string.Empty : Name.text + ",") + weaponType.Archetype.GetDisplayName();
				}
			}
		}

		#region IMonoBehaviour Implementation

		bool IMonoBehaviour.enabled
		{
			get
			{
				return enabled;
			}

			set
			{
				enabled = value;
			}
		}

		string IMonoBehaviour.name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

		UnityEngine.GameObject IMonoBehaviour.gameObject
		{
			get
			{
				return gameObject;
			}
		}

		UnityEngine.Transform IMonoBehaviour.transform
		{
			get
			{
				return transform;
			}
		}

		#endregion
	}
}
