/*
 * Marks a grid item as a crew job slot and shows that job's icon. Validation copies JobType and
 * SlotIndex onto the required grid item, and waking copies the job data's sprite onto the child
 * icon.
 */
namespace Game.UI
{
	using Game.GameData;
	using Onyx;
	using UnityEngine;

	[RequireComponent(typeof(UIInventoryBaseGridItem))]
	public class UIInventoryCrewGridItemHelper : OnyxBehavior
	{
		public ShipCrewJobType JobType;
		public int SlotIndex;
		
		UIInventoryBaseGridItem m_gridItem;
		
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			UpdateEquipmentIcon();
		}
		
		protected override void OnyxValidate()
		{
			base.OnyxValidate();
			m_gridItem = GetComponent<UIInventoryBaseGridItem>();
			
			m_gridItem.SlotIndex = SlotIndex;
			m_gridItem.ShipCrewSlot = JobType;
		}
		
		private void UpdateEquipmentIcon()
		{
			// Lookup our equipment icon label.
			Transform iconTransform = transform.Find("GSI_EquipmentIcon");
			if (iconTransform)
			{
				UISprite iconSprite = iconTransform.GetComponent<UISprite>();
				// Make sure it exists, then update.
				if (iconSprite && SingletonBehavior<UIAtlasManager>.Instance)
				{
					GameData.ShipCrewJobGameData jobData = CustomGameDataLookup.GetShipCrewJobDataObject(JobType);
					jobData.GetSpriteIcon().CopyDataToSprite(iconSprite);
				}
			}
		}
	}
}
