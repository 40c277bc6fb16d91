/*
 * Holds a selected object and, on a real change, fires OnSelectedObjectChanged and then calls the
 * overridable NotifySelectionChanged hook.
 */
using Onyx;

namespace Game.UI
{
	public abstract class UISelectAnObject<T> : OnyxBehavior, ISelectAnObjectMutable<T> where T : class
	{
		/// <summary>
		/// The object that is currently selected.
		/// </summary>
		public T SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				// Uses reference comparison because T is a class, so assigning the object already
				// selected triggers nothing.
				if (m_selectedObject != value)
				{
					m_selectedObject = value;
					// Event subscribers are notified before the derived hook runs.
					OnSelectedObjectChanged.Trigger();
					NotifySelectionChanged(m_selectedObject);
				}
			}
		}

		/// <summary>
		/// Event triggered when SelectedObject changes.
		/// </summary>
		public OnyxEvent OnSelectedObjectChanged
		{
			get { return m_onSelectedObjectChanged; }
		}

		private T m_selectedObject;

		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		/// <summary>
		/// Derived classes should override this to handle the case when SelectedObject changes.
		/// </summary>
		/// <param name="selection"></param>
		protected virtual void NotifySelectionChanged(T selection)
		{
		}
	}
}
