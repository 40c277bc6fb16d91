/*
 * Tracks the closest ancestor selector of type T and forwards its selection to derived populators
 * through NotifySelectionChanged(T). The lookup runs in OnyxStart, or earlier if ParentSelector is
 * read first. It subscribes to the selector's change event and pushes the current selection
 * straight away. On destroy it unsubscribes.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// When activated, it will find the parent selector and store a reference for future use.
	/// </summary>
	/// <typeparam name="T">The type of object we are selecting in ISelectAnObject</typeparam>
	public abstract class UIParentSelectorListenerPopulator<T> : UIPopulator
	{
		private ISelectAnObject<T> m_parentSelector;

		/// <summary>
		/// Set by the first FindParent call, so reading ParentSelector later never searches again,
		/// even when the search found nothing.
		/// </summary>
		private bool m_init = false;

		protected ISelectAnObject<T> ParentSelector
		{
			get
			{
				if (!m_init)
				{
					FindParent();
				}
				return m_parentSelector;
			}
		}

		/// <summary>
		/// Null when there is no parent selector or when it does not implement
		/// IMultiselectCharacters.
		/// </summary>
		protected IMultiselectCharacters ParentMultiselector => ParentSelector as IMultiselectCharacters;

		/// <summary>
		/// Derived classes return false when having no parent selector is acceptable, which
		/// suppresses the error log below.
		/// </summary>
		protected virtual bool IsParentRequired => true;

		protected override void OnyxStart()
		{
			FindParent();
			base.OnyxStart();
		}

		protected override void OnyxDestroy()
		{
			if (m_parentSelector != null)
			{
				m_parentSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
			}
			base.OnyxDestroy();
		}

		public void FindParent()
		{
			m_init = true;
			// Skips the search if a selector is already held, so a second call (for example
			// OnyxStart after an early ParentSelector read) does not subscribe twice.
			if (!(m_parentSelector != null) && !(base.transform == null))
			{
				m_parentSelector = UIWindowManager.FindParentISelectAnObject<T>(base.transform);
				if (m_parentSelector != null)
				{
					// Listen for changes.
					m_parentSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);

					// Notify.
					NotifySelectionChanged();
				}
				else
				{
					if (IsParentRequired)
					{
						Debug.LogError("UIParentSelectorListener '" + base.name + "' does not have an ISelectAnObject<" + typeof(T).Name + "> in its parents.");
					}

					// Notify.
					NotifySelectionChanged();
				}
			}
		}

		/// <summary>
		/// Forwards the current selection only when a parent selector exists; with none, the
		/// override is never called.
		/// </summary>
		private void NotifySelectionChanged()
		{
			if (ParentSelector != null)
			{
				NotifySelectionChanged(ParentSelector.SelectedObject);
			}
		}

		protected virtual void NotifySelectionChanged(T selection)
		{
		}
	}
}
