namespace Game.UI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;

    /// <summary>
    /// UIColumnSortGroup is a group of UIColumnSortHeaders. It listens to them and notifies its children when the hierarchy's sort key or direction has been changed.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1503:CurlyBracketsMustNotBeOmitted", Justification = "if statement enclosures are NOT always required")]
    [SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1649:File name must match first type name", Justification = "Enum file name and descriptions may match")]
    public class UIColumnSortGroup : MonoBehaviour
    {
        public event SortMethodChanged OnSortMethodChanged;

        [Tooltip("The default column to sort on.")]
        public UIColumnSortHeader DefaultSortHeader;
        [Tooltip("Sort ascending by default?")]
        public bool DefaultSortAscending = true;
        private UIColumnSortHeader m_currentSortHeader;
        private bool m_currentSortAscending;

        private void Start()
        {
            this.SetSort(this.DefaultSortHeader, this.DefaultSortAscending);
        }

        /// <summary>
        /// Notifies the column sort group that a child in its hierarchy has been clicked.
        /// </summary>
        /// <param name="child">The child header UI.</param>
        public void NotifyChildClicked(UIColumnSortHeader child)
        {
            if (this.m_currentSortHeader == child)
            {
                this.SetSort(child, !this.m_currentSortAscending);
            }
            else
            {
                this.SetSort(child, true);
            }
        }

        /// <summary>
        /// Sets the sort mode of this column group.
        /// </summary>
        /// <param name="key">The key that's being sorted on.</param>
        /// <param name="ascending">Ascending or descending sort direction.</param>
        public void SetSort(UIColumnSortHeader key, bool ascending)
        {
            if (key != this.m_currentSortHeader || ascending != this.m_currentSortAscending)
            {
                this.m_currentSortHeader = key;
                this.m_currentSortAscending = ascending;
                SortMethodChanged handler = this.OnSortMethodChanged;
                if (handler != null)
                {
                    handler(this.GetSortKey(), this.GetSortAscending());
                }
            }
        }

        /// <summary>
        /// Gets the current sort method's key.
        /// </summary>
        /// <returns>The current sort method's key.</returns>
        public string GetSortKey()
        {
            return (this.m_currentSortHeader != null) ? this.m_currentSortHeader.Key : string.Empty;
        }

        /// <summary>
        /// Gets whether or not the sort should be ascending.
        /// </summary>
        public bool GetSortAscending()
        {
            return this.m_currentSortAscending;
        }

        public delegate void SortMethodChanged(string newKey, bool newAscending);
    }
}
