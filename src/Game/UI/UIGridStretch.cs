/*
 * Scales its transform to a vertical UIGrid's total height. It registers with the grid for
 * position and size while enabled.
 */
using Game;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.UI
{
    public class UIGridStretch : UILayoutComponent
    {
        [SerializeField, FormerlySerializedAs("Grid")]
		private UIGrid m_grid;
        public bool X = true;
        public bool Y = true;

		/// <summary>
		/// Whatever arrives, only Size is passed on to dependents.
		/// </summary>
		public override DependencyTypeFlags GetOutgoingFlags (DependencyTypeFlags incomingTypes)
		{
			//size is affected by the grid size and cell count
			return DependencyTypeFlags.Size;
		}

		protected override void OnyxEnable ()
		{
			if (m_grid != null) 
			{
				IUILayoutExtender.RegisterDependent(m_grid, this, UILayoutData.DependencySizeAndPosition);
			}
			
			base.OnyxEnable ();
		}
		
		protected override void OnyxDisable ()
		{
			if (m_grid != null) 
			{
				IUILayoutExtender.UnregisterDependent(m_grid, this, UILayoutData.DependencySizeAndPosition);
			}
			
			base.OnyxDisable ();
		}

		public override void Reposition ()
		{
			if (m_grid != null)
			{
				if (m_grid.arrangement == UIGrid.Arrangement.Vertical)
				{
					// For example, 4 children with a cellHeight of 30 give a Y scale of 120; X
					// becomes 1 and Z becomes 0, and when Y is false the current Y is kept.
					base.transform.localScale = new Vector3(1,Y ? m_grid.ChildCount * m_grid.cellHeight : base.transform.localScale.y,0);
				}
			}
		}
    }
}
