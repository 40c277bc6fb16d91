/*
 * A list of rows that open into sub-rows: Load fills the root from a content object that lists its
 * children, each row holding one ITreeListContent (or a plain label). Clicking a row selects it and
 * opens or closes it; a row whose content has children of its own loads them when it opens. The
 * selection is raised through OnSelectedItemChanged.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UITreeList : OnyxBehavior
	{
		/// Shown as the only child of a row whose content has none.
		public static readonly DatabaseString NoChildrenDefaultString = new DatabaseString(StringTableType.Gui, 1611);

		[Tooltip("Cloned for every row; without one, rows are made empty.")]
		public UITreeListItem ItemPrefab;

		public event Action<UITreeList, UITreeListItem> OnSelectedItemChanged;

		private UITreeListItem m_root;

		public UITreeListItem RootItem
		{
			get
			{
				if (m_root == null)
				{
					m_root = CreateItem(transform);
					m_root.name = "Root";
				}
				return m_root;
			}
		}

		public UITreeListItem SelectedItem { get; private set; }

		/// Empties the list and fills the root with the children of the given content.
		public void Load(ITreeListContent content)
		{
			SelectItem(null);
			RootItem.Clear();
			RootItem.SetData(content);
			RootItem.Expand();
		}

		public void SelectItem(UITreeListItem item)
		{
			if (SelectedItem == item)
				return;
			SelectedItem = item;
			if (OnSelectedItemChanged != null)
				OnSelectedItemChanged(this, item);
		}

		public UITreeListItem CreateItem(Transform parent)
		{
			UITreeListItem item = ItemPrefab ? Instantiate(ItemPrefab, parent) : new GameObject("TreeListItem").AddComponent<UITreeListItem>();
			item.transform.SetParent(parent, false);
			item.gameObject.SetActive(true);
			item.Tree = this;
			return item;
		}
	}
}
