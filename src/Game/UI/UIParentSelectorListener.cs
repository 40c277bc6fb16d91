/*
 * Base of the UI pieces that show something about the object selected further up the hierarchy:
 * on start (or when ParentSelector is first read) it finds the nearest ancestor selector of T,
 * subscribes to its changes and hands each selection to NotifySelectionChanged(T). On destroy it
 * unsubscribes. Derived classes that may stand without a selector turn IsParentRequired off.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIParentSelectorListener<T> : OnyxBehavior, IParentDependentBehaviour
	{
		private ISelectAnObject<T> m_parentSelector;

		/// Set by the first FindParent call, so later reads don't search again.
		private bool m_init = false;

		protected ISelectAnObject<T> ParentSelector
		{
			get
			{
				if (!m_init)
					FindParent();
				return m_parentSelector;
			}
		}

		/// Null when the parent selector doesn't select several characters.
		protected IMultiselectCharacters ParentMultiselector => ParentSelector as IMultiselectCharacters;

		protected virtual bool IsParentRequired => true;

		protected override void OnyxStart()
		{
			base.OnyxStart();
			if (!m_init)
				FindParent();
		}

		protected override void OnyxDestroy()
		{
			if (m_parentSelector != null)
				m_parentSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
			base.OnyxDestroy();
		}

		/// Binds to the nearest selector above, dropping any earlier one, and pushes a new one's selection.
		public virtual void FindParent()
		{
			m_init = true;
			if (this == null)
				return;
			ISelectAnObject<T> previous = m_parentSelector;
			if (m_parentSelector != null)
			{
				m_parentSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
				m_parentSelector = null;
			}
			m_parentSelector = UIWindowManager.FindParentISelectAnObject<T>(transform);
			if (m_parentSelector != null)
			{
				m_parentSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);
				// A new parent's selection is pushed; the same parent's is held already (a listener that refreshes by finding its
				// parent again, as the interaction's party portrait does, would otherwise refresh itself without end).
				if (m_parentSelector != previous)
					NotifySelectionChanged();
			}
			else if (IsParentRequired)
			{
				Debug.LogError("UIParentSelectorListener '" + name + "' does not have an ISelectAnObject<" + typeof(T).Name + "> in its parents.", this);
			}
		}

		private void NotifySelectionChanged()
		{
			if (m_parentSelector != null)
				NotifySelectionChanged(m_parentSelector.SelectedObject);
		}

		protected virtual void NotifySelectionChanged(T selection)
		{
		}

		/// For components that don't derive from the listener: binds the field to the nearest
		/// selector above the transform (unless already bound) and calls back on each change.
		public static void FindAndSubscribe(ref ISelectAnObject<T> selector, Transform transform, System.Action onChanged, bool required = true)
		{
			if (selector == null)
			{
				selector = UIWindowManager.FindParentISelectAnObject<T>(transform);
				if (selector != null)
					selector.OnSelectedObjectChanged.Subscribe(onChanged);
				else if (required)
					Debug.LogError("'" + transform.name + "' does not have an ISelectAnObject<" + typeof(T).Name + "> in its parents.");
			}
			onChanged();
		}
	}
}
