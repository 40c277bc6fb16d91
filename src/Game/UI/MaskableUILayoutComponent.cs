/*
 * Lets a maskable UI graphic join the layout dependency system as a non-layout node that listens
 * for nothing, passes incoming flags through, and marks itself dirty on enable.
 */
using Onyx;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI 
{
	[ExecuteInEditMode]
    abstract public class MaskableUILayoutComponent : MaskableGraphic, IUILayoutComponent
	{
		UILayoutData m_layoutData = new UILayoutData();
		public virtual bool IsLayout 
		{ 
			get { return false; } 
		}

		public virtual DependencyTypeFlags IListenFor 
		{ 
			get { return DependencyTypeFlags.None; } 
		}

		public virtual DependencyTypeFlags GetOutgoingFlags(DependencyTypeFlags incomingTypes) 
        { 
            return incomingTypes; 
        }

        abstract public void Reposition ();

        protected override void OnEnable ()
        {
            base.OnEnable();
            GetUILayoutData().SetDirty(0, UILayoutData.DependencyAll);
        }

		virtual protected void Update ()
		{
		}
		
		public UILayoutData GetUILayoutData()
		{
			if (m_layoutData != null)
			{
				// The source is reassigned on every access, so callers always get data whose
				// SourceBehaviour is this component.
				m_layoutData.SourceBehaviour = this;
			}
			return m_layoutData;
		}
	}
}
