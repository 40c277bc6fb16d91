/*
 * Injury-recovery meter for a crew member shown in an inventory grid slot during a duel. Current
 * progress is that member's injury progress on the selected ship. Both projected bars show that
 * progress plus the surgeon's heal amount, capped at 1. With no duel manager, all values are 0.
 * With no ship state, the meter reads full, which the base class hides.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
	public class UIShipCombatHealingProgressMeter : UIShipCombatProgressMeter, IParentDependentBehaviour
	{
		public UIInventoryBaseGridItem ParentGridItem { get; protected set; }

		public override float GetCurrentProgress()
		{
			if ( !ShipDuelManager.Instance )
			{
				return 0.0f;
			}

			UIInventoryGridItem grid = ParentGridItem as UIInventoryGridItem;
			// Null when the parent slot is not a UIInventoryGridItem or holds something other than
			// a crew member.
			ShipCrewMember crewMember = ( grid != null ) ? grid.Item as ShipCrewMember : null;
			ShipState state = ShipDuelManager.Instance.CurrentState.GetShip( ParentSelector.SelectedObject );

			return ( state == null ) ? 1.0f : state.GetCrewMemberInjuryProgress( crewMember );
		}

		public override float GetProjectedProgress1()
		{
			if ( !ShipDuelManager.Instance )
			{
				return 0.0f;
			}

			UIInventoryGridItem grid = ParentGridItem as UIInventoryGridItem;
			ShipCrewMember crewMember = ( grid != null ) ? grid.Item as ShipCrewMember : null;
			ShipState state = ShipDuelManager.Instance.CurrentState.GetShip( ParentSelector.SelectedObject );

			float currentProgress = ( state == null ) ? 1.0f : state.GetCrewMemberInjuryProgress( crewMember );
			float projectedHeal = ( state == null ) ? 0.0f : state.GetSurgeonHealAmount( crewMember );
			// For example, progress 0.7 plus a heal of 0.5 gives 1.2, which is clamped to 1.
			return Mathf.Clamp01( currentProgress + projectedHeal );
		}

		public override float GetProjectedProgress2()
		{
			return GetProjectedProgress1();
		}

		public override void FindParent()
		{
			base.FindParent();
			// Set after the base lookup; until FindParent runs, ParentGridItem is null and no crew
			// member is resolved.
			ParentGridItem = GetComponentInParent<UIInventoryBaseGridItem>();
		}
	}
}
