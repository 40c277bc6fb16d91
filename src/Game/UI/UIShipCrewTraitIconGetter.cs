/*
 * Shows the rank icon for a crew member's job, using the assigned job or, when UseFixedJob is set,
 * the fixed Job. The sprite is hidden when there is no selection and for the Count, None or
 * Reserve jobs.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UISprite))]
	public class UIShipCrewTraitIconGetter : UIParentSelectorListener<ShipCrewMember>
	{
		private UISprite m_Sprite;

		[Tooltip("When checked, get the icon for the selected crew member based on a set job instead of the crew member's assigned job.")]
		public bool UseFixedJob = false;

		[Tooltip("When UseFixedJob is set, this is the job that is used.")]
		public ShipCrewJobType Job = ShipCrewJobType.Boatswain;

		/// <inheritdoc/>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_Sprite = GetComponent<UISprite>();
		}

		/// <inheritdoc/>
		protected override void NotifySelectionChanged(ShipCrewMember selection)
		{
			base.NotifySelectionChanged(selection);

			if (selection == null)
			{
				// Disabling the sprite keeps its last sprite data until a job with an icon copies
				// new data in.
				m_Sprite.enabled = false;
				return;
			}

			if(!UseFixedJob)
			{
				// We're viewing an idler, so there's no job icon to show
				if (selection.AssignedJob == ShipCrewJobType.Count || selection.AssignedJob == ShipCrewJobType.None || selection.AssignedJob == ShipCrewJobType.Reserve)
				{
					m_Sprite.enabled = false;
				}
				else
				{
					m_Sprite.enabled = true;
					// The icon comes from the member's level in that job, so different members can
					// show different ranks for the same job.
					var spriteKey = selection.GetJobLevel(selection.AssignedJob).GetSpriteIcon();
					spriteKey.CopyDataToSprite(m_Sprite);
					// Resizes the sprite to the copied icon's native pixel size.
					m_Sprite.MakePixelPerfect();
				} 
			}
			else
			{
				// We're viewing an idler, so there's no job icon to show
				if(Job == ShipCrewJobType.Count || Job == ShipCrewJobType.None || Job == ShipCrewJobType.Reserve)
				{
					m_Sprite.enabled = false;
				}
				else
				{
					m_Sprite.enabled = true;
					// Uses the member's level in the fixed job even when the member is assigned
					// elsewhere.
					selection.GetJobLevel(Job).GetSpriteIcon().CopyDataToSprite(m_Sprite);
					m_Sprite.MakePixelPerfect();
				}
			}
		}
	}
}
