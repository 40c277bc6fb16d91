/*
 * Fills a TextMesh Pro label from the item held by an inventory grid item. A filled item gives an
 * optional bold name line followed by the status effects of its consumable's ability. An empty
 * item gives the configured empty text, or nothing.
 */
namespace Game.UI
{
	using Game.GameData;
	using Onyx;
	
	using TMPro;
	
	using UnityEngine;

	public class UIInventoryGridConsumableStats : UIInventoryGridItemDependentBehavior
	{
		public bool IncludeName = false;
		public DatabaseString EmptyString;
		public TextMeshPro Label;
		
		
		protected override void OnyxAwake()
		{
			// Find our text mesh pro if it's not specified.
			if (Label == null)
			{
				Label = this.GetComponent<TextMeshPro>();
			}
			
			base.OnyxAwake();
		}
		
		/// <summary>
		/// When we get a change in our grid item we show nothing if it's empty, otherwise
		/// we can create a string from our consumable data.
		/// </summary>
		/// <param name="item"></param>
		protected override void Reload(UIInventoryBaseGridItem item)
		{
			// First check if we have a valid data object.
			if (item != null && !DataObject.IsNullOrEmpty(item.GetItemData()))
			{
				// Do our include name.
				string labelString = string.Empty;
				if (IncludeName)
				{
					// The name line ends in a newline so the effect list starts on its own line.
					labelString += "<b>" + IDisplayNameUtilities.GetName(item.GetItemData()) + "</b>" + "\n";
				}
				
				// Check if we have a consumable.
				ConsumableGameData consumable = item.GetItemData() as ConsumableGameData;
				// A non-consumable item with IncludeName set shows only its name line, and without
				// IncludeName it shows an empty label.
				if (!DataObject.IsNullOrEmpty(consumable))
				{
					// Get the status effects and format them.
					labelString += StatusEffectTextUtility.ListToString(new StatusEffectListFormatProvider(
						StatusEffectFormatMode.RestWindow,
						item.GetItemData()),
						consumable.Ability.StatusEffects);
				}
				
				Label.text = labelString;
			}
			else 
			{
				// Clear the text.
				if (EmptyString.IsValidString)
				{
					Label.text = EmptyString.GetText();
				}
				else
				{
					Label.text = string.Empty;
				}
			}
		}
	}
}
