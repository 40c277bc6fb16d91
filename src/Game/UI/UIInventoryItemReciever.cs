/*
 * A drop target for dragged items (a party member's portrait): an item dropped on it goes into
 * the receiving inventory, or comes back to the drag when it doesn't fit. RecievedThisFrame stays
 * set for the rest of the frame, so the drop doesn't also count as a click.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryItemReciever : OnyxBehavior
	{
		public Inventory Reciever;
		public UIPartyMemberSelectorWidget PartyMemberSelectWidget;
		public ISelectAnObject<CharacterStats> PartyPopulator;

		private static int s_receivedFrame = -1;

		public static bool RecievedThisFrame { get { return s_receivedFrame == Time.frameCount; } }

		private void OnDrop(GameObject dragged)
		{
			Receive();
		}

		private void OnClick()
		{
			Receive();
		}

		/// Takes the dragged item into the receiving inventory.
		public void Receive()
		{
			UIGlobalInventory drag = UIGlobalInventory.Instance;
			if (drag == null || Reciever == null || drag.DraggedItem == null || !drag.RealDrag)
				return;
			Item item = drag.DraggedItem;
			drag.FinishDrag();
			Item leftover = Reciever.AddItem(item);
			if (leftover != null)
				drag.BeginDrag(leftover, null);
			s_receivedFrame = Time.frameCount;
		}
	}
}
