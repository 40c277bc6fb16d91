/*
 * Base behaviour for layout nodes. Each node owns a UILayoutData whose source is reset to itself
 * on access, marks itself dirty for position and size at depth 0 when enabled, and has SetDirty
 * helpers that go through IUILayoutExtender. The class also supplies cached comparisons, one per
 * dependency type, that order components by their recorded layout depth; UILayoutManager sorts
 * with these to reposition shallow nodes first.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI 
{
	[ExecuteInEditMode]
	abstract public class UILayoutComponent : OnyxBehavior, IUILayoutComponent
	{
		/// <summary>
		/// Built lazily per type and then reused, so later sorts create no new delegate.
		/// </summary>
		static private Dictionary<DependencyType, Comparison<IUILayoutComponent>> s_getLayoutDepthPredicates = DictionaryHelper.CreateWithEnumKey<DependencyType, Comparison<IUILayoutComponent>>();

		UILayoutData m_layoutData = new UILayoutData();
		public virtual bool IsLayout 
		{ 
			// Unlike the maskable variant, this defers to the data object, which reports true
			// unless overridden.
			get { return GetUILayoutData().IsLayout; } 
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

        protected override void OnyxEnable()
        {
            //mark me as dirty at depth 0 so that anything relying on my state gets it updated
            GetUILayoutData().SetDirty(0, UILayoutData.DependencyAll);
            base.OnyxEnable();
        }

        protected void SetDirty(int layoutDepth, DependencyTypeFlags typeFlags, bool refreshLayout = false) { IUILayoutExtender.SetDirty(this, layoutDepth, typeFlags, refreshLayout); }

        [ContextMenu("Set Layout Dirty")]
        protected void SetDirtyFromInspector()
        {
            IUILayoutExtender.SetDirty(this, 0, UILayoutData.DependencyAll);
        }
		
		public UILayoutData GetUILayoutData()
		{
			if (m_layoutData != null)
			{
				m_layoutData.SourceBehaviour = this;
			}
			return m_layoutData;
		}

		static public Comparison<IUILayoutComponent> GetLayoutDepthComparison(DependencyType type)
		{
			Comparison<IUILayoutComponent> layoutDepthPredicates;
			if (!s_getLayoutDepthPredicates.TryGetValue(type, out layoutDepthPredicates))
			{
				layoutDepthPredicates = (a, b) =>
				{
					UILayoutData aData = a.GetUILayoutData();
					UILayoutData bData = b.GetUILayoutData();
					
					// Missing data sorts as -1, the same as a clean node, so it comes first; for
					// example, depths 2, -1, 0 sort as -1, 0, 2.
					int aDepth = aData == null ? -1 : aData.GetLayoutDepth(type);
					int bDepth = bData == null ? -1 : bData.GetLayoutDepth(type);
					
					return aDepth.CompareTo(bDepth);
				};
				s_getLayoutDepthPredicates[type] = layoutDepthPredicates;
			}
			return layoutDepthPredicates;
		}
	}
}
