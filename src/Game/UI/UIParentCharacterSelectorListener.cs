/*
 * Finds the nearest ancestor that selects a character, in any of its three forms: a live
 * character (CharacterStats), one being created (CharacterCreationCharacter) or its data
 * (CharacterStatsGameData). On every selection change it calls ReloadCharacter and then fires
 * OnReload. CharacterObject is whichever of the three is selected. Can also be added on its own
 * by a populator that only listens to OnReload.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIParentCharacterSelectorListener : OnyxBehavior, IParentDependentBehaviour
	{
		public readonly OnyxEvent OnReload = new OnyxEvent();

		private ISelectAnObject<CharacterStats> m_parentInstanceSelector;
		private ISelectAnObject<CharacterCreationCharacter> m_parentCreationSelector;
		private ISelectAnObject<CharacterStatsGameData> m_parentDataSelector;

		/// True once FindParent has run, whether or not a selector was found.
		private bool m_init = false;

		public ISelectAnObject<CharacterStats> ParentInstanceSelector
		{
			get { CheckFindParent(); return m_parentInstanceSelector; }
		}

		public ISelectAnObject<CharacterCreationCharacter> ParentCreationSelector
		{
			get { CheckFindParent(); return m_parentCreationSelector; }
		}

		public ISelectAnObject<CharacterStatsGameData> ParentDataSelector
		{
			get { CheckFindParent(); return m_parentDataSelector; }
		}

		/// The selected character in whichever form the parent selects it; null if none.
		public IGender CharacterObject
		{
			get
			{
				if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
					return ParentInstanceSelector.SelectedObject;
				if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
					return ParentCreationSelector.SelectedObject;
				if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
					return ParentDataSelector.SelectedObject;
				return null;
			}
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			CheckFindParent();
		}

		protected override void OnyxDestroy()
		{
			Unsubscribe();
			base.OnyxDestroy();
		}

		public void CheckFindParent()
		{
			// False for a destroyed component, so a dead listener never searches.
			if (this != null && !m_init)
				FindParent();
		}

		/// Binds to the nearest ancestor carrying any of the three selectors; on one object the
		/// live character wins over the creation character, which wins over the data.
		public virtual void FindParent()
		{
			m_init = true;
			Unsubscribe();
			for (Transform t = transform.parent; t; t = t.parent)
			{
				m_parentInstanceSelector = t.GetComponent<ISelectAnObject<CharacterStats>>();
				if (m_parentInstanceSelector != null)
				{
					m_parentInstanceSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);
					break;
				}
				m_parentCreationSelector = t.GetComponent<ISelectAnObject<CharacterCreationCharacter>>();
				if (m_parentCreationSelector != null)
				{
					m_parentCreationSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);
					break;
				}
				m_parentDataSelector = t.GetComponent<ISelectAnObject<CharacterStatsGameData>>();
				if (m_parentDataSelector != null)
				{
					m_parentDataSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);
					break;
				}
			}
			if (m_parentInstanceSelector == null && m_parentCreationSelector == null && m_parentDataSelector == null)
				Debug.LogError("UIParentCharacterSelectorListener '" + name + "' does not have an appropriate ISelectAnObject in its parents.", this);
			NotifySelectionChanged();
		}

		private void Unsubscribe()
		{
			if (m_parentInstanceSelector != null)
				m_parentInstanceSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
			if (m_parentCreationSelector != null)
				m_parentCreationSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
			if (m_parentDataSelector != null)
				m_parentDataSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
			m_parentInstanceSelector = null;
			m_parentCreationSelector = null;
			m_parentDataSelector = null;
		}

		/// ReloadCharacter runs before OnReload fires, so listeners see the reloaded state.
		protected void NotifySelectionChanged()
		{
			ReloadCharacter();
			OnReload.Trigger();
		}

		protected virtual void ReloadCharacter()
		{
		}
	}
}
