/*
 * Turns this widget so its local up axis points at the centre of the nearest parent UICircleGrid.
 * It registers as a position dependent of that grid in awake and unregisters on destroy.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Rotates the attached widget such that it points toward the center of the parent UICircleGrid.")]
	[ExecuteInEditMode]
	public class UICircleGridLineToCenter : UILayoutComponent
	{
		private UICircleGrid m_parentGrid;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_parentGrid = GetComponentInParent<UICircleGrid>();
			IUILayoutExtender.RegisterDependent(m_parentGrid, this, DependencyTypeFlags.Position);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if(m_parentGrid != null)
			{
				IUILayoutExtender.UnregisterDependent(m_parentGrid, this, DependencyTypeFlags.Position);
			}
		}

		public override void Reposition()
		{
			if(m_parentGrid != null)
			{
				Vector3 dir = transform.position - m_parentGrid.transform.position;
				// For example, a widget directly right of the centre has angle 0, giving 90
				// degrees, which turns local up toward the centre.
				transform.rotation = Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2(dir.y, dir.x) + 90f, Vector3.forward);
			}
		}	
	}
}
