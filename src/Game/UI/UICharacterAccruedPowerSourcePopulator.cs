/*
 * Shows one clone per AccruedResourceTrait of the selected character and passes each trait's class
 * to the clone's quantity label. It follows the selected character's AbilityList changes, moving
 * the subscription whenever the selection changes, so the list rebuilds when traits are added or
 * removed.
 */
using System.ComponentModel;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterAccruedPowerSourcePopulator : UIParentSelectorListenerPopulator<CharacterStats>
	{
		private CharacterStats m_subscribedCharacter;

		protected override void OnyxDestroy()
		{
			if (m_subscribedCharacter != null)
			{
				m_subscribedCharacter.AbilityList.OnListChanged -= OnAbilitiesChanged;
			}
			base.OnyxDestroy();
		}

		public void Reload()
		{
			Populate();
			if (ParentSelector.SelectedObject != null)
			{
				foreach (AccruedResourceTrait accruedResourceTrait in ParentSelector.SelectedObject.AbilityList.FindAbilitiesByType<AccruedResourceTrait>())
				{
					GameObject gameObject = ActivateClone();
					UICharacterAccruedPowerSourceQuantityLabel componentInChildren = gameObject.GetComponentInChildren<UICharacterAccruedPowerSourceQuantityLabel>();
					if (componentInChildren != null)
					{
						// Clones without a quantity label are still shown, but they carry no
						// class.
						componentInChildren.SetCharacterClass(accruedResourceTrait.AbilityClass);
					}
				}
			}
		}

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			Reload();
			// Unsubscribes from the previous character before subscribing to the new one, so at
			// most one AbilityList is watched at a time.
			if (m_subscribedCharacter != null)
			{
				m_subscribedCharacter.AbilityList.OnListChanged -= OnAbilitiesChanged;
			}
			if (selection != null)
			{
				selection.AbilityList.OnListChanged += OnAbilitiesChanged;
			}
			m_subscribedCharacter = selection;
			base.NotifySelectionChanged(selection);
		}

		private void OnAbilitiesChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				AbilityList collection = (AbilityList)sender;
				// On an addition, only an AccruedResourceTrait triggers a rebuild.
				if (collection[e.NewIndex] is AccruedResourceTrait)
				{
					Reload();
				}
			}
			else if (e.ListChangedType == ListChangedType.ItemDeleted)
			{
				// A deleted item can no longer be read from the list, so any deletion rebuilds.
				Reload();
			}
		}
	}
}
