/*
 * The inventory window of one party member (SelectedObject): equipment, the member's bag and the
 * party's stash. It also holds the colours of inventory slots under a dragged item (valid drop,
 * invalid drop, normal). Closing the window cancels a drag in progress.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryManager : UISingletonHudWindow<UIInventoryManager>, ISelectAnObjectMutable<CharacterStats>
	{
		public UIInventoryManager()
		{
			WindowType = Game.GameData.WindowType.Inventory;
		}

		public Color ItemNormalColor = new Color(1f, 1f, 1f, 0f);
		public Color ItemValidDropColor = new Color(0.3f, 0.8f, 0.3f, 0.5f);
		public Color ItemInvalidDropColor = new Color(0.8f, 0.25f, 0.2f, 0.5f);

		private CharacterStats m_selected;
		private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		public CharacterStats SelectedObject
		{
			get { return m_selected; }
			set
			{
				if (m_selected == value)
					return;
				m_selected = value;
				m_onSelectedObjectChanged.Trigger();
			}
		}

		public override bool CanShow()
		{
			return !GameState.IsLoading && base.CanShow();
		}

		protected override void Show()
		{
			base.Show();
			if (m_selected == null && GameState.PlayerCharacter)
				SelectedObject = GameState.PlayerCharacter.GetComponent<CharacterStats>();
		}

		protected override bool Hide(bool forced)
		{
			UIGlobalInventory drag = UIGlobalInventory.Instance;
			if (drag && drag.IsDraggingItem)
				drag.CancelDrag();
			return base.Hide(forced);
		}
	}
}
