/*
 * Finds the nearest ancestor that selects either a ShipCrewMember instance or its
 * ShipCrewMemberData and listens to it. On every selection change it calls ReloadCharacter and
 * then fires OnReload. The search runs once, either in OnyxStart or when either selector property
 * is first read. Only one of the two selector fields is set at a time, and both are unsubscribed
 * on destroy.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Finds the closest parent ISelectAnObject that selects a ShipCrewMember.
	/// </summary>
	public class UIParentShipCrewMemberSelectorListener : OnyxBehavior, IParentDependentBehaviour
	{
		public readonly OnyxEvent OnReload = new OnyxEvent();

		private ISelectAnObject<ShipCrewMember> m_parentInstanceSelector;

		private ISelectAnObject<GameData.ShipCrewMemberData> m_parentDataSelector;

		/// <summary>
		/// True once FindParent has run, whether or not a selector was found.
		/// </summary>
		private bool m_init = false;

		public ISelectAnObject<ShipCrewMember> ParentInstanceSelector
		{
			get
			{
				CheckFindParent();
				return m_parentInstanceSelector;
			}
		}

		public ISelectAnObject<GameData.ShipCrewMemberData> ParentDataSelector
		{
			get
			{
				CheckFindParent();
				return m_parentDataSelector;
			}
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();

			CheckFindParent();
		}

		protected override void OnyxDestroy()
		{
			if ((m_parentInstanceSelector != null))
			{
				m_parentInstanceSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
			}

			if ((m_parentDataSelector != null))
			{
				m_parentDataSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
			}

			base.OnyxDestroy();
		}

		protected void CheckFindParent()
		{
			// Unity's overloaded equality makes this false for a destroyed component, so a dead
			// listener never searches.
			if (this != null && !m_init)
			{
				FindParent();
			}
		}

		public virtual void FindParent()
		{
			m_init = true;
			FindClosestCharacterParent();
		}

		/// <summary>
		/// Clears and unsubscribes any earlier selector first, so calling FindParent again rebinds
		/// without leaving duplicate subscriptions.
		/// </summary>
		private void FindClosestCharacterParent()
		{
			// Unsubscribe to any previous selectors.
			if (m_parentInstanceSelector != null)
			{
				m_parentInstanceSelector.OnSelectedObjectChanged.Unsubscribe(NotifySelectionChanged);
				m_parentInstanceSelector = null;
			}
			if (m_parentDataSelector != null)
			{
				m_parentDataSelector.OnSelectedObjectChanged.Unsubscribe(NotifySelectionChanged);
				m_parentDataSelector = null;
			}

			// Run all the way up the parent chain to find the selector.
			for (Transform t = base.transform.parent; t; t = t.parent)
			{
				m_parentInstanceSelector = t.GetComponent<ISelectAnObject<ShipCrewMember>>();
				if (m_parentInstanceSelector != null)
				{
					// Listen for changes.
					m_parentInstanceSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);

					// Notify.
					NotifySelectionChanged();

					break;
				}

				m_parentDataSelector = t.GetComponent<ISelectAnObject<GameData.ShipCrewMemberData>>();
				if (m_parentDataSelector != null)
				{
					// Listen for changes.
					m_parentDataSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);

					// Notify.
					NotifySelectionChanged();

					break;
				}
			}
			// Reached with both null only when no ancestor up to the scene root had either
			// selector.
			if (m_parentInstanceSelector == null && m_parentDataSelector == null)
			{
				Debug.LogError("UIParentSelectorListener '" + base.name + "' does not have an ISelectAnObject<ShipCrewMember> or an ISelectAnObject<ShipCrewMemberData> in its parents.", this);
			}
		}

		/// <summary>
		/// ReloadCharacter runs before OnReload fires, so event listeners see the already reloaded
		/// state.
		/// </summary>
		protected virtual void NotifySelectionChanged()
		{
			ReloadCharacter();
			OnReload.Trigger();
		}

		protected virtual void ReloadCharacter()
		{
		}
	}
}
