/*
 * Builds one clone per character class. The classes can be sorted by display name, can skip the
 * active character's first class, and can leave out any class the selected character lacks. Reload
 * clears and rebuilds the clones. It runs on every enable; at awake it runs directly when no
 * character filter is set, and otherwise through the listener's reload event. Each clone that
 * carries a class setter gets HandleClassSet subscribed in InitClone and unsubscribed on destroy.
 * That handler retitles the character creation window for multiclass picks.
 */
using Game.GameData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// A populator that spawns a prefab for each character class in the game.
	/// </summary>
	[ClassTooltip("Populates the specified child for each character class in the game.")]
	public class UIClassesPopulator : UIPopulator
	{
		private static System.Func<UnityEngine.GameObject, UICharacterCreationClassSetter> s_classSetterExtract = go => go.GetComponent<UICharacterCreationClassSetter>();
		/// <summary>
		/// Shared by every instance, so after a read the list holds only the clones of the instance
		/// that read m_classSetterEntries last.
		/// </summary>
		private static List<UICharacterCreationClassSetter> s_classSetterEntries = new List<UICharacterCreationClassSetter>();

		[Header("Options")]
		/// <summary>
		/// If set, will only include active classes for the selected character.
		/// </summary>
		[SerializeField]
		[Tooltip("If set, will only include active classes for the selected character.")]
		private bool m_onlyCharacterActiveClasses;

		/// <summary>
		/// If set, will make the first class disabled.
		/// </summary>
		[SerializeField]
		[Tooltip("If set, will make the first class disabled.")]
		private bool m_pickSecondClass;

		/// <summary>
		/// Created only in OnyxAwake when m_onlyCharacterActiveClasses is set; while it is null,
		/// Reload treats every class as enabled.
		/// </summary>
		private UIParentCharacterSelectorListener m_selectorListener;

		[SerializeField]
		[Tooltip("If set, will populate classes in alphabetical order by display name.")]
		private bool m_alphabeticalSort;

		private List<UICharacterCreationClassSetter> m_classSetterEntries
		{
			get
			{
				// Cleared and refilled from m_clones on each read, so callers must not keep the
				// returned list across another read.
				s_classSetterEntries.Clear();
				s_classSetterEntries.AddRange(m_clones.Select(s_classSetterExtract));
				return s_classSetterEntries;
			}
		}

		/// <inheritdoc/>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			if (m_onlyCharacterActiveClasses)
			{
				m_selectorListener = gameObject.GetOrAddComponent<UIParentCharacterSelectorListener>();
				// The listener triggers Reload when its parent selection changes, so this branch
				// makes no immediate call.
				m_selectorListener.OnReload.Subscribe(Reload);
			}
			else
			{
				Reload();
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			Reload();
		}

		/// <inheritdoc/>
		protected override void OnyxDestroy()
		{
			for (int i = 0; i < m_classSetterEntries.Count; ++i)
			{
				if (m_classSetterEntries[i] != null && m_classSetterEntries[i].OnClassSet != null)
				{
					m_classSetterEntries[i].OnClassSet.Unsubscribe(HandleClassSet);
				}
			}

			base.OnyxDestroy();
		}

		/// <inheritdoc/>
		protected override void InitClone(GameObject clone)
		{
			base.InitClone(clone);

			var classSetter = clone.GetComponent<UICharacterCreationClassSetter>();
			if (classSetter)
			{
				classSetter.OnClassSet.Subscribe(HandleClassSet);
			}
		}

		private static string GetClassDisplayName(CharacterClassGameData characterClass)
		{
			return characterClass.GetDisplayName();
		}

		private void Reload()
		{
			ClearClones();

			IEnumerable<CharacterClassGameData> allClasses = CustomGameDataLookup.GetAllClasses();
			if (m_alphabeticalSort)
			{
				// OrderBy is deferred, so the sort runs when the foreach below enumerates
				// allClasses.
				allClasses = allClasses.OrderBy(GetClassDisplayName);
			}

			CharacterClassGameData firstClass = CharacterClassGameData.Empty;
			if (m_pickSecondClass)
			{
				// Needs the creation manager's active character to have at least one class
				// selection.
				firstClass = UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter.ClassSelections[0];
			}

			if (m_selectorListener != null)
			{
				// Refreshes the parent lookup before the loop reads ParentCreationSelector and
				// ParentInstanceSelector.
				m_selectorListener.CheckFindParent();
			}

			Populate(0);

			foreach (var characterClass in allClasses)
			{
				bool isClassEnabled = false;
				// Skipping the character's first class keeps it from being offered again as the
				// second pick.
				if (firstClass == characterClass) { continue; }

				if (m_selectorListener == null)
				{
					isClassEnabled = true;
				}
				else if (m_selectorListener.ParentCreationSelector != null && m_selectorListener.ParentCreationSelector.SelectedObject != null)
				{
					CharacterClassLevelData levelData;
					// A class missing from AllClassLevelData stays disabled.
					if (m_selectorListener.ParentCreationSelector.SelectedObject != null && m_selectorListener.ParentCreationSelector.SelectedObject.AllClassLevelData.TryGetValue(characterClass, out levelData))
					{
						isClassEnabled = levelData.HasClass();
					}
				}
				else if (m_selectorListener.ParentInstanceSelector != null && m_selectorListener.ParentInstanceSelector.SelectedObject != null)
				{
					isClassEnabled = m_selectorListener.ParentInstanceSelector.SelectedObject != null && m_selectorListener.ParentInstanceSelector.SelectedObject.HasClass(characterClass);
				}

				// isClassEnabled filters only when m_onlyCharacterActiveClasses is set. Otherwise
				// every class except firstClass gets a clone. Example: with classes A, B and C,
				// only B held, and the flag set, a single clone for B is made.
				bool shouldPopulateClass = true;
				if (m_onlyCharacterActiveClasses)
				{
					shouldPopulateClass = shouldPopulateClass && isClassEnabled;
				}

				if (shouldPopulateClass)
				{
					var clone = ActivateClone<ISelectAnObjectMutable<CharacterClassGameData>>();
					clone.SelectedObject = characterClass;

					// for debugging
					if (clone is Component)
					{
						(clone as Component).gameObject.name = clone.SelectedObject.GetDisplayName();
					}
				}
			}
		}

		private void HandleClassSet(UICharacterCreationClassSetter setter)
		{
			// Does nothing unless the creation manager exists and its window is active.
			if (UISingletonHudWindow<UICharacterCreationManager>.Instance != null && UIWindowManager.Instance.IsWindowActive(typeof(UICharacterCreationManager)))
			{
				var character = UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter;
				if (character.IsMulticlassCharacter)
				{
					// Chooses one of two string entries depending on whether the second class slot
					// is already filled, and inserts that text into the window title format.
					int firstClassOrMultiClassText = !character.ClassSelections[1].IsNullOrEmpty() ? 3192 : 3191;
					UISingletonHudWindow<UICharacterCreationManager>.Instance.OverrideWindowTitle(GuiStringTable.Format(3190, GuiStringTable.GetText(firstClassOrMultiClassText)));
				}
				else
				{
					// Characters that are not multiclass get the manager's default title back.
					UISingletonHudWindow<UICharacterCreationManager>.Instance.ResetWindowTitle();
				}
			}
		}
	}
}
