/*
 * A dropdown list: Options are shown by their text (ToString), SelectedItem is shown in
 * SelectedText. Clicking the menu opens or closes the list of entries; picking an entry selects it
 * and, when the choice changed, raises OnDropdownOptionChanged with it. Setting SelectedItem from
 * code raises nothing. A disabled menu ignores clicks.
 */
using System;
using System.Collections.Generic;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// The open list's entries exist only while it is open. Open builds one UIDropdownItem per
	/// option under ListRoot, or under the menu when there is none, gives each this menu as Owner
	/// and records it in m_items. Close destroys every recorded entry. An entry's click comes back
	/// through Select, which closes the list before it compares the pick with the selection. The
	/// shown text is worked out again by RefreshSelectedText whenever Options or SelectedItem is
	/// set.
	/// </summary>
	public class UIDropdownMenu : OnyxBehavior
	{
		public TMP_Text SelectedText;
		[Tooltip("Cloned for each option in the open list.")]
		public UIDropdownItem ItemPrefab;
		[Tooltip("Parent of the entries; shown while the list is open.")]
		public GameObject ListRoot;
		[Tooltip("Shown when the selection is not one of the options.")]
		public string UnknownItemText = string.Empty;

		public event Action<object> OnDropdownOptionChanged;
		public event Action<GameObject, bool> OnHovered;

		private object[] m_options;
		private object m_selected;
		private bool m_enabled = true;
		private readonly List<UIDropdownItem> m_items = new List<UIDropdownItem>();

		public bool IsOpen { get; private set; }

		public object[] Options
		{
			get { return m_options; }
			set
			{
				m_options = value;
				// Closing drops entries built from the old array, which could otherwise still
				// select an option that is no longer offered.
				Close();
				RefreshSelectedText();
			}
		}

		public object SelectedItem
		{
			get { return m_selected; }
			set
			{
				m_selected = value;
				RefreshSelectedText();
			}
		}

		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				if (!value)
					Close();
			}
		}

		private void RefreshSelectedText()
		{
			if (SelectedText == null)
				return;
			// Array.IndexOf compares with Equals, so an option equal to the selection counts as
			// known. For example, a null selection shows empty text. A selection outside the
			// options, with UnknownItemText empty, shows its own ToString.
			bool known = m_selected != null && m_options != null && Array.IndexOf(m_options, m_selected) >= 0;
			SelectedText.text = m_selected == null ? string.Empty : known ? m_selected.ToString() : (string.IsNullOrEmpty(UnknownItemText) ? m_selected.ToString() : UnknownItemText);
		}

		/// The player picked this option.
		public void Select(object option)
		{
			Close();
			// Picking the option that is already selected closes the list and raises no event.
			// Equals also treats two nulls as the same.
			if (Equals(option, m_selected))
				return;
			SelectedItem = option;
			if (OnDropdownOptionChanged != null)
				OnDropdownOptionChanged(option);
		}

		public void Open()
		{
			if (!m_enabled || m_options == null)
				return;
			// Clears entries left from an earlier Open, so repeated calls don't stack duplicate
			// entries.
			Close();
			IsOpen = true;
			Transform parent = ListRoot ? ListRoot.transform : transform;
			foreach (object option in m_options)
			{
				UIDropdownItem item = ItemPrefab ? Instantiate(ItemPrefab, parent) : new GameObject("DropdownItem").AddComponent<UIDropdownItem>();
				// Passing false keeps the entry's local layout under the parent. An entry made
				// without a prefab gets its parent only here.
				item.transform.SetParent(parent, false);
				item.gameObject.SetActive(true);
				item.Owner = this;
				item.SetContent(option, option != null ? option.ToString() : string.Empty);
				m_items.Add(item);
			}
			if (ListRoot)
				ListRoot.SetActive(true);
		}

		public void Close()
		{
			foreach (UIDropdownItem item in m_items)
			{
				// Entries already destroyed elsewhere test false as Unity objects and are skipped.
				if (item)
					Destroy(item.gameObject);
			}
			m_items.Clear();
			IsOpen = false;
			if (ListRoot)
				ListRoot.SetActive(false);
		}

		private void OnClick()
		{
			if (IsOpen)
				Close();
			else
				Open();
		}

		private void OnHover(bool isOver)
		{
			if (OnHovered != null)
				OnHovered(gameObject, isOver);
		}
	}
}
