/*
 * One row of a UITreeList: it shows its content's display name (or a plain label), keeps its
 * child rows, and opens (loading the children of content that has them) or closes when clicked.
 * A label row may be disabled, so clicking it does nothing; a row given its own OnClick handler
 * acts as a button instead of selecting. SetVisualDisabled only greys the row.
 */
using System;
using System.Collections.Generic;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UITreeListItem : OnyxBehavior
	{
		public TMP_Text Label;
		public Color EnabledColor = Color.white;
		public Color DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		public readonly OnyxEvent<ITreeListContent> OnDataChanged = new OnyxEvent<ITreeListContent>();
		public event Action<UITreeListItem> OnClick;

		private readonly List<UITreeListItem> m_children = new List<UITreeListItem>();

		public UITreeList Tree { get; set; }
		public UITreeListItem ParentItem { get; private set; }
		public ITreeListContent Data { get; private set; }
		public string Text { get; private set; }
		public bool Disabled { get; private set; }
		public bool VisualDisabled { get; private set; }
		public bool IsExpanded { get; private set; }
		public IList<UITreeListItem> Children { get { return m_children; } }

		public void SetData(ITreeListContent data)
		{
			Data = data;
			SetText(data != null ? data.GetTreeListDisplayName() : string.Empty);
			OnDataChanged.Trigger(data);
		}

		private void SetText(string text)
		{
			Text = text;
			if (Label)
				Label.text = text;
		}

		public UITreeListItem AddChild(ITreeListContent data)
		{
			return AddChild(data, false);
		}

		/// Adds a row for the content; expand opens it (and loads its children) at once.
		public UITreeListItem AddChild(ITreeListContent data, bool expand)
		{
			UITreeListItem child = NewChild();
			child.SetData(data);
			if (expand)
				child.Expand();
			return child;
		}

		/// Adds a plain label row; a disabled one ignores clicks.
		public UITreeListItem AddChild(string text, bool disabled)
		{
			UITreeListItem child = NewChild();
			child.SetText(text);
			child.Disabled = disabled;
			return child;
		}

		private UITreeListItem NewChild()
		{
			UITreeListItem child = Tree ? Tree.CreateItem(transform) : new GameObject("TreeListItem").AddComponent<UITreeListItem>();
			if (!Tree)
				child.transform.SetParent(transform, false);
			child.ParentItem = this;
			child.gameObject.SetActive(IsExpanded || ParentItem == null);
			m_children.Add(child);
			return child;
		}

		public void Clear()
		{
			foreach (UITreeListItem child in m_children)
			{
				if (child)
					Destroy(child.gameObject);
			}
			m_children.Clear();
			IsExpanded = false;
		}

		public void Expand()
		{
			if (IsExpanded)
				return;
			IsExpanded = true;
			ITreeListContentWithChildren content = Data as ITreeListContentWithChildren;
			if (m_children.Count == 0 && content != null)
				content.LoadTreeListChildren(this);
			foreach (UITreeListItem child in m_children)
				child.gameObject.SetActive(true);
		}

		public void Contract()
		{
			IsExpanded = false;
			foreach (UITreeListItem child in m_children)
			{
				child.Contract();
				child.gameObject.SetActive(false);
			}
		}

		/// Closes every row below this one, keeping this row open.
		public void ContractChildren()
		{
			foreach (UITreeListItem child in m_children)
				child.Contract();
		}

		public void SetVisualDisabled(bool state)
		{
			VisualDisabled = state;
			if (Label)
				Label.color = state ? DisabledColor : EnabledColor;
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			UIEventListener.Get(gameObject).onClick += go => Click();
		}

		/// A click on the row (the UI camera's click reaches it through its event listener).
		public void Click()
		{
			if (OnClick != null)
			{
				OnClick(this);
				return;
			}
			if (Disabled)
				return;
			if (Tree)
				Tree.SelectItem(this);
			if (IsExpanded)
				Contract();
			else
				Expand();
		}
	}
}
