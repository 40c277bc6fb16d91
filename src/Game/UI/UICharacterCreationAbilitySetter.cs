/*
 * Acts as a toggle that selects or deselects one unlockable ability for the character being
 * created. Set walks the character's ability selection states and picks those that accept the
 * ability. For multiclass characters, a state must also match the controller's class or
 * proficiency screen. Set then adds, swaps or removes the ability within the state's point budget
 * and signals an Ability change to the owner. Selection status is read back from whether any state
 * holds the ability, and the owner's description window shows the ability after every click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilitySetter : UICharacterCreationToggleSetter, ISelectAnObjectMutable<UnlockableAbility>, ISelectAnObject<UnlockableAbility>, IMonoBehaviour
	{
		UnlockableAbility m_selectedObject = default(UnlockableAbility);
		UITooltipContentElement m_contentElement = default(UITooltipContentElement);
		/// <summary>
		/// Found once in OnyxAwake by searching the parent transforms. Set passes its selected
		/// character to IsAbilityValid.
		/// </summary>
		ISelectAnObject<CharacterCreationCharacter> m_parentCharacterSelector = default(ISelectAnObject<CharacterCreationCharacter>);

		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public UnlockableAbility SelectedObject
		{
			get
			{
				return m_selectedObject;
			}
			set
			{
				// Every assignment reloads the tooltip content, even when the same ability is set
				// again.
				m_selectedObject = value;
				ReloadAbility();
			}
		}

		OnyxEvent ISelectAnObject<UnlockableAbility>.OnSelectedObjectChanged
		{
			get
			{
				return m_onSelectedObjectChanged;
			}
		}
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			m_parentCharacterSelector = UIWindowManager.FindParentISelectAnObject<CharacterCreationCharacter>(this.transform);
		}

		protected override bool GetIsSelected()
		{
			// Counts as selected when any state holds the ability, whatever its class.
			return m_character.AbilitySelectionStates.Any((state) => state.SelectedAbilities.Contains(SelectedObject));
		}

		public override void SetIfUndefined()
		{
			// Sets nothing itself; it only asks the owner to broadcast an Ability change.
			Owner.SignalValueChanged(CharacterCreationValueType.Ability);
		}

		void DeselectAbility()
		{
			foreach (UICharacterCreationManager.AbilitySelectionState state in m_character.AbilitySelectionStates)
			{
				// Removes the ability from every state that holds it, signalling and releasing the
				// button once per removal.
				if (state.SelectedAbilities.Remove(SelectedObject))
				{
					Owner.SignalValueChanged(CharacterCreationValueType.Ability);

					UIImageButtonRevised imageButton = GetComponent<UIImageButtonRevised>();
					if (imageButton != null)
					{
						imageButton.ForceDown(false);
					}
				}
			}
		}

		public virtual void ReloadAbility()
		{
			if (m_contentElement == null)
			{
				m_contentElement = GetComponent<UITooltipContentElement>();
			}
			if (m_contentElement != null)
			{
				m_contentElement.Load(SelectedObject);
			}
		}
		
		private bool SelectionStateMatchesCreationType(UICharacterCreationManager.AbilitySelectionState selectionState)
		{
			// ClassSelections[0] or [1] is indexed only on the matching controller type, so the
			// second slot is read only on the Class2 screen. The weapon proficiency screen matches
			// only proficiency states.
			return (Owner.Type == UICharacterCreationController.ControllerType.Cre_AbilitiesClass1 && selectionState.CharacterClass == m_character.ClassSelections[0]) ||
					(Owner.Type == UICharacterCreationController.ControllerType.Cre_AbilitiesClass2 && selectionState.CharacterClass == m_character.ClassSelections[1]) ||
					(Owner.Type == UICharacterCreationController.ControllerType.WeaponProficiency && selectionState.Category.Has(ProgressionCategoryFlag.Proficiency));
		}

		public override void Set()
		{
			// If they are a multiclass character, they should have two AbilitySelectionState entries, one from each class.
			// Some items apply to only one class and it would be undesirable to misapply one costing Class 1's points to Class 2.
			foreach (UICharacterCreationManager.AbilitySelectionState state in m_character.AbilitySelectionStates)
			{
				if (state.IsAbilityValid(SelectedObject, m_parentCharacterSelector.SelectedObject))
				{
					if (m_character.IsMulticlassCharacter && !SelectionStateMatchesCreationType(state))
					{
						continue;
					}

					// Clicking an ability that is already held removes it from all states, not
					// only this one.
					if (state.SelectedAbilities.Contains(SelectedObject))
					{
						DeselectAbility();
					}
					else if (state.Points == 1)
					{
						// With a one-point budget the click replaces the current choice; for
						// example, picking B while A is held leaves only B.
						state.SelectedAbilities.Clear();
						state.SelectedAbilities.Add(SelectedObject);
						Owner.SignalValueChanged(CharacterCreationValueType.Ability);
					}
					else if (state.SelectedAbilities.Count < state.Points)
					{
						// Otherwise the ability is added while points remain; for example, 1 of 3
						// used becomes 2 of 3.
						state.SelectedAbilities.Add(SelectedObject);
						Owner.SignalValueChanged(CharacterCreationValueType.Ability);
					}
					else if (state.Category == ProgressionCategoryFlag.Proficiency)
					{
						// A full proficiency state drops its most recently added ability to make
						// room. The exact equality test means a state whose category combines
						// Proficiency with other flags takes the error branch.
						UnlockableAbility lastAbility = state.SelectedAbilities[state.SelectedAbilities.Count - 1];
						state.SelectedAbilities.Remove(lastAbility);
						state.SelectedAbilities.Add(SelectedObject);
						Owner.SignalValueChanged(CharacterCreationValueType.Ability);
					}
					else
					{
						// A full state of any other kind only plays the error sound and changes
						// nothing.
						UIAudioManager.Instance.Play(UIAudioEventType.Error);
					}
				}
			}

			// Runs after the loop, so the description updates whether or not any state changed.
			Owner.DescriptionWindow.Set(SelectedObject.AddAbility as IInspectable);
		}

		bool IMonoBehaviour.enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		string IMonoBehaviour.name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		GameObject IMonoBehaviour.gameObject
		{
			get { return this.gameObject; }
		}

		Transform IMonoBehaviour.transform
		{
			get { return this.transform; }
		}
	}
}
