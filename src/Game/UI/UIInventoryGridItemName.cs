/*
 * Writes the display name of the parent slot's content into a label. For an empty or missing slot
 * it uses EmptyText if that string is valid, and otherwise clears the label.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryGridItemName : UIInventoryGridItemDependentBehavior
	{
		public TextMeshPro Label;

		[Tooltip("The text to use if the slot is empty.")]
		public DatabaseString EmptyText;

		protected override void OnyxAwake()
		{
			if (Label == null)
			{
				// The label is resolved before base awake, because base awake triggers Reload,
				// which writes to it.
				Label = GetComponent<TextMeshPro>();
			}
			base.OnyxAwake();
		}

		protected override void Reload(UIInventoryBaseGridItem item)
		{
			if (item != null && !item.IsEmpty)
			{
				Label.text = IDisplayNameUtilities.GetName(item.InspectableContent);
			}
			else if (EmptyText.IsValidString)
			{
				Label.text = EmptyText.GetText();
			}
			else
			{
				Label.text = string.Empty;
			}
		}
	}
}
