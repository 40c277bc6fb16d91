/*
 * One step of character creation (gender, class, abilities, customization...): a panel of
 * UICharacterCreationElements that edit the character being made (SelectedObject, held by the
 * UICharacterCreationManager). The manager walks the steps in order through SucceededBy; a step is
 * complete once the player has been through it, may be skipped when it has nothing to ask,
 * and plays its transition when deactivated, raising OnTransitionEnd so the next one can show.
 * A step with sub-steps of its own (the customization categories) walks through them first.
 * Value changes go to the manager, which refreshes every element.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationController : OnyxBehavior, ISubcontroller
	{
		public enum ControllerType
		{
			None,
			Cre_BaseClass2,
			Cre_SubClass2,
			Cre_AbilitiesClass1,
			Cre_AbilitiesClass2,
			Cre_Customization,
			WeaponProficiency
		}

		public ControllerType Type = ControllerType.None;
		[Tooltip("The step that comes after this one.")]
		public UICharacterCreationController SucceededBy;
		[Tooltip("The stage (banner) of the creation this step belongs to.")]
		public int StageIndex;
		public DatabaseString ControllerTitle = new DatabaseString();
		public DatabaseString ControllerSubtitle = new DatabaseString();
		public UICharacterCreationDescriptionWindow DescriptionWindow;
		[Tooltip("Skipped when none of its elements is active (nothing to choose).")]
		public bool SkipWhenEmpty = true;

		/// Replaces ControllerTitle while set.
		public string OverrideControllerTitle;

		public readonly OnyxEvent<UICharacterCreationController, AnimationOrTween.Direction> OnTransitionEnd = new OnyxEvent<UICharacterCreationController, AnimationOrTween.Direction>();

		public CharacterCreationCharacter SelectedObject
		{
			get
			{
				UICharacterCreationManager manager = UISingletonHudWindow<UICharacterCreationManager>.Instance;
				return manager != null ? manager.SelectedObject : null;
			}
		}

		private UICharacterCreationElement[] Elements { get { return GetComponentsInChildren<UICharacterCreationElement>(true); } }

		public int GetStageIndex()
		{
			return StageIndex;
		}

		public string GetSubTitle()
		{
			return ControllerSubtitle != null ? ControllerSubtitle.GetText() : string.Empty;
		}

		private bool m_visited;

		/// The player has been through the step (or it had nothing to ask).
		public bool IsComplete()
		{
			return m_visited || ShouldSkip();
		}

		public bool ShouldSkip()
		{
			return SkipWhenEmpty && Elements.Length == 0;
		}

		public void HandleSkip()
		{
			m_visited = true;
			OnNextButtonPressed();
		}

		/// The step's own sub-steps (the customization categories), when it shows them.
		private UICharacterCreationSubcontrollerManager Subcontrollers { get { return GetComponentInChildren<UICharacterCreationSubcontrollerManager>(); } }

		/// Next moves through the step's own sub-steps before it leaves the step.
		public bool ShouldAdvanceInternal()
		{
			UICharacterCreationSubcontrollerManager subcontrollers = Subcontrollers;
			return subcontrollers != null && subcontrollers.HasNext();
		}

		public void AdvanceInternal()
		{
			UICharacterCreationSubcontrollerManager subcontrollers = Subcontrollers;
			if (subcontrollers != null)
				subcontrollers.MoveNext();
		}

		public void OnNextButtonPressed()
		{
			foreach (UICharacterCreationElement element in Elements)
				element.OnNextPressed();
		}

		public void Activate()
		{
			gameObject.SetActive(true);
		}

		/// Leaves the step; the transition ends at once.
		public void Deactivate()
		{
			gameObject.SetActive(false);
			OnTransitionEnd.Trigger(this, AnimationOrTween.Direction.Reverse);
		}

		public void Show()
		{
			gameObject.SetActive(true);
			m_visited = true;
			SignalValueChanged(CharacterCreationValueType.All);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public bool TryGetNext(out ISubcontroller next)
		{
			next = SucceededBy;
			return SucceededBy != null;
		}

		public void SignalValueChanged(CharacterCreationValueType type)
		{
			UICharacterCreationManager manager = UISingletonHudWindow<UICharacterCreationManager>.Instance;
			if (manager != null)
				manager.SignalValueChanged(type);
		}

		public void SignalCustomizationCategoryChanged(UICharacterCreationCustomizationCategory.CustomizationCategory category)
		{
			UICharacterCreationManager manager = UISingletonHudWindow<UICharacterCreationManager>.Instance;
			if (manager != null)
				manager.SignalCustomizationCategoryChanged(category);
		}
	}
}
