using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	[Serializable]
	public class UILayoutData
	{
		//Both position and size dependencies.
		public static readonly DependencyTypeFlags DependencyAll = DependencyTypeFlags.Position | DependencyTypeFlags.Size;
		
		//Dependency on both the position and the size of the parent.
		//eg: this.size = parent.size + padding, this.position = parent.position + anchor
		public static readonly DependencyTypeFlags DependencySizeAndPosition = DependencyTypeFlags.Position | DependencyTypeFlags.Size;

		private const int DependencyTypeCount = 2;

		private static string s_layoutPath;
		private static readonly List<IUILayoutComponent> s_tempList = new List<IUILayoutComponent>(); //temporary list reused in various calls
		
		//4 bytes each, do not use a dictionary
		private int[] m_layoutDepth;
		private bool m_cycleGuard;

		public UnityEngine.Behaviour SourceBehaviour;
		public List<UILayoutData>[] m_dependents = new List<UILayoutData>[DependencyTypeCount];
		
		public UILayoutData ()
		{
		}
		
		public GameObject SourceGameObject 
		{
			get { return SourceBehaviour.gameObject; }
		}

		public IUILayoutComponent SourceUILayoutComponent 
		{
			get { return SourceBehaviour as IUILayoutComponent; }
		}
		
		//Non-layout data records no layout depth when set dirty
		public virtual bool IsLayout
		{
			get { return true; }
		}
		
		public virtual DependencyTypeFlags IListenFor
		{
			get { return DependencyTypeFlags.None; }
		}
		
		public int GetLayoutDepth(DependencyType type)
		{
			Init();
			return m_layoutDepth[(int)type];
		}
		
		private void SetLayoutDepth(DependencyTypeFlags flags, int newDepth)
		{
			Init();
			for (int i = (int)DependencyType.Position; i < DependencyTypeCount; i++)
			{
				if ( ((1 << i) & (int)flags) != 0 )
				{
					m_layoutDepth[i] = Mathf.Max(m_layoutDepth[i], newDepth);
                    UILayoutManager.MarkDirty(SourceUILayoutComponent);
				}
			}
		}
		
		public void SetSource(UnityEngine.Behaviour component)
		{
			this.SourceBehaviour = component;
		}

		private void Init()
		{
			if (m_layoutDepth == null || m_layoutDepth.Length == 0)
			{
				m_layoutDepth = new int[DependencyTypeCount];
				for (int i = 0; i < m_layoutDepth.Length; i++)
				{
					//a depth of -1 means not dirty (dependent components are not marked as dirty and skip reCalc)
					m_layoutDepth[i] = -1;
				}
			}
		}
		
		public void RegisterDependent(IUILayoutComponent layout, DependencyType incomingType)
		{
			//called by dependents (to parent) to tell me that they care about my change of position and/or size
            if (layout == null || layout.GetUILayoutData() == null ) {
                return;
            }
			if ( !layout.IsLayout )
				throw new InvalidOperationException("Non-layout components (widgets) can not be dependents.");
			
			List<UILayoutData> dependents = m_dependents[(int)incomingType];
			if (dependents == null)
				dependents = m_dependents[(int)incomingType] = new List<UILayoutData>();
			
			UILayoutData layoutData = layout.GetUILayoutData();
			if ( !dependents.Contains(layoutData) )
			{
				dependents.Add(layoutData);

				int myDepth = this.GetLayoutDepth(incomingType);
				if (myDepth >= 0)
				{
					//we call this layout if it is not discarded (marked as dirty) yet, and mark it for the depth we will be updated later
					//	if we are updated for another reason after this layout registers, it will be discarded properly
					//	(see m_layoutDepth[x] >= layoutDepth in SetDirty)
					IUILayoutExtender.SetDirty(layout, myDepth + 1, (DependencyTypeFlags)(1 << (int)incomingType) );
				}
			}
		}
		
		public void UnregisterDependent(IUILayoutComponent layout, DependencyType type)
		{
			if (layout != null) 
			{
				if (layout.GetUILayoutData() != null && !layout.IsLayout)
					throw new InvalidOperationException();
				
				//Iterate in reverse so entries can be removed while looping.
				List<UILayoutData> dependents = m_dependents[(int)type];
				if (dependents != null)
				{
					UILayoutData layoutData = layout.GetUILayoutData();
					for (int i = dependents.Count - 1; i >= 0; i--)
					{
						if (dependents[i] == layoutData)
						{
							dependents.RemoveAt(i);
						}
					}
				}
			}
		}
		
		public void SetDirty(int layoutDepth, DependencyTypeFlags typeFlags, bool recurseHierarchy = true, HashSet<DependencyEdge> debugEdges = null)
		{
			//reset typeFlags if we are encountering a node with a higher or equal depth (already solved)
			if (m_layoutDepth != null && m_layoutDepth.Length > 0)
			{
				for (DependencyType i = DependencyType.Position; (int)i < DependencyTypeCount; i++)
				{
					DependencyTypeFlags typeFlag = (DependencyTypeFlags)(1 << ((int)i));
					if ( ((typeFlags & typeFlag) != 0) && (m_layoutDepth[(int)i] >= layoutDepth) )
					{
						//Remove the flag from type so that it is not counted.
						typeFlags &= ~typeFlag;
					}
				}
			}
			
			//Nothing left that is of higher or equal depth.
			if (typeFlags == 0)
			{
				UILayoutManager.MarkDirty(this.SourceUILayoutComponent);
				return;
			}
			
			//Our goal is to find a tree. If we ever encounter a node that we have already passed, it means we have a cycle.
			//	To avoid an infinite loop, we cannot traverse nodes that set us as dirty as we prepare to set them as dirty.
			//	So don't allow ourselves to set them as dirty
			if (m_cycleGuard)
			{
				if (UILayoutManager.Instance && UILayoutManager.Instance.LogCycles)
				{
					Debug.LogError("Layout cycle detected at " + this.SourceBehaviour.GetDebugNameAndType() + " (depth " + layoutDepth + ").", SourceBehaviour);
					Debug.LogError("Layout path for last error: " + s_layoutPath, SourceBehaviour);
				}
				return;
			}
			
			string previousLayoutPath = s_layoutPath;
			m_cycleGuard = true;
			
			try
			{
				SetDirtyHelper(layoutDepth, typeFlags, debugEdges);
                SetRelatedDirty(SourceBehaviour.transform, this, layoutDepth, typeFlags, debugEdges);
			}
			finally
			{
				m_cycleGuard = false;
				s_layoutPath = previousLayoutPath; //path splits as we are at top of our traversal and we call this for separate children nodes
			}
		}

        void SetRelatedDirty(Transform self, UILayoutData exclude, int layoutDepth, DependencyTypeFlags typeFlags, HashSet<DependencyEdge> debugEdges)
        {
            SetAttachedDirty(self, exclude, layoutDepth, typeFlags, debugEdges);
            SetChildrenDirty(self, layoutDepth, typeFlags, debugEdges);
        }

        void SetAttachedDirty(Transform self, UILayoutData exclude, int layoutDepth, DependencyTypeFlags typeFlags, HashSet<DependencyEdge> debugEdges)
        {
            ++layoutDepth;

            typeFlags = SourceUILayoutComponent.GetOutgoingFlags(typeFlags);

            List<IUILayoutComponent> components = new List<IUILayoutComponent>();
            self.GetComponents<IUILayoutComponent>(components);
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] == null)
                {
                    continue;
                }
                UILayoutData noHooker = components[i].GetUILayoutData();
                if (noHooker != null && noHooker.SourceBehaviour != null && noHooker != exclude)
                {
                    var listenField = typeFlags & components[i].IListenFor;
                    if (listenField != 0)
                    {
                        noHooker.SetDirtyHelper(layoutDepth, listenField, debugEdges);
                    }
                }
            }
        }
		
		void SetChildrenDirty(Transform self, int layoutDepth, DependencyTypeFlags typeFlags, HashSet<DependencyEdge> debugEdges)
		{
			++layoutDepth;
			
			typeFlags = SourceUILayoutComponent.GetOutgoingFlags(typeFlags);
			typeFlags &= ~DependencyTypeFlags.Size; //suppressing size dependency so that parents don't get reCaldled when their size changes
			
			if (typeFlags == 0)
			{
				//happens when the hierarchy stops due to flag becoming none after suppressing size, 
                return;
			}

			for (int i = 0; i < self.childCount; ++i)
			{
				UnityEngine.Transform child = self.GetChild(i);
				IUILayoutComponent hooker = child.GetComponentUnlikely<IUILayoutComponent>();
				UILayoutData hookerData = hooker == null ? null : hooker.GetUILayoutData();
				if (hookerData != null && hookerData.SourceBehaviour)
				{
                    var listenField = typeFlags & hooker.IListenFor;

					if (listenField != 0)
					{
                        IUILayoutExtender.SetDirty(hooker, layoutDepth, listenField, debugEdges: debugEdges);
					}
				}
				else
				{
					//position because we want to push our position to our children so they do not sit in "no man's land"
					SetRelatedDirty(self.GetChild(i), null, layoutDepth, DependencyTypeFlags.Position, debugEdges);
				}
			}
		}

		//Helper for making sure SetDirty does not skip itself when recursing dependents
		void SetDirtyHelper(int layoutDepth, DependencyTypeFlags typeFlags, HashSet<DependencyEdge> debugEdges)
		{
			SetDirtySelf(layoutDepth, typeFlags, debugEdges);

			//recursively set dependents dirty
			if (m_dependents == null)
			{
				return;
			}

			typeFlags = SourceUILayoutComponent.GetOutgoingFlags (typeFlags);

			for (DependencyType i = DependencyType.Position; (int)i < DependencyTypeCount; i++)
			{
				DependencyTypeFlags typeFlag = (DependencyTypeFlags)(1 << ((int)i));
				if ( ((typeFlags & typeFlag) != 0) )
				{
					List<UILayoutData> dependents = m_dependents[(int)i];
					if (dependents != null)
					{
						for (int j = dependents.Count - 1; j >= 0; j--)
						{
							if (dependents[j].SourceBehaviour == null)
							{
								dependents.RemoveAt(j);
							}
							else
							{
								dependents[j].SetDirty(layoutDepth + 1, typeFlag, dependents[j].SourceBehaviour.gameObject != SourceBehaviour.gameObject, debugEdges);
							}
						}
					}
				}
			}
		}

		void SetDirtySelf(int layoutDepth, DependencyTypeFlags typeFlags, HashSet<DependencyEdge> debugEdges)
		{
			if (this.IsLayout)
			{
                SetLayoutDepth(typeFlags, layoutDepth);
			}
		}
		
		public void _UnsetDirty()
		{
			Init();
			for (int i = 0; i < m_layoutDepth.Length; i++)
			{
				m_layoutDepth[i] = -1;
			}
		}
	}
}
