/*
 * Collects dirty layout components in static lists and repositions them once per frame in
 * LateUpdate. MarkDirty puts active layouts into a de-duplicated buffer and everything else into a
 * skip list. LateUpdate sorts the buffer by depth for size and then for position, repositions each
 * live enabled layout, resets the recorded depths on both lists, and empties them. A single scene
 * instance is tracked for the LogCycles setting.
 */
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	[ExecuteInEditMode]
	public class UILayoutManager : MonoBehaviour
	{
		/// <summary>
		/// Membership set that keeps s_layoutBuffer free of duplicates.
		/// </summary>
		static HashSet<IUILayoutComponent> s_dirtyLayouts = new HashSet<IUILayoutComponent>();
		static List<IUILayoutComponent> s_layoutBuffer = new List<IUILayoutComponent>(200); //list for sorting
		/// <summary>
		/// Holds non-layout or inactive components that were marked dirty; they are not
		/// repositioned, but their depths are still reset.
		/// </summary>
		static List<IUILayoutComponent> s_skipLayouts = new List<IUILayoutComponent>(200); 
		
		public bool LogCycles;
		
		static private UILayoutManager s_instance;
		
		public static UILayoutManager Instance
		{
			get 
			{
				// Finds a scene instance lazily when Awake has not set one.
				if (s_instance == null)
				{
					s_instance = ResourceManager.FindObjectOfType<UILayoutManager>();
				}
				return s_instance;
			}
		}
		
		void Awake ()
		{
			s_instance = this;
		}

		void OnDestroy ()
		{
			if (s_instance == this)
				s_instance = null;
		}
		
		void LateUpdate ()
		{
			//for each dependency type, sort by layout depth and reposition in order from the lowest depth to the highest
			if (s_dirtyLayouts.Count > 0 || s_skipLayouts.Count > 0)
			{
				// Size is handled before Position, and the same buffer is re-sorted for each type,
				// so a component can be repositioned twice in one frame.
				for (DependencyType layoutType = DependencyType.Size; layoutType >= DependencyType.Position; layoutType--)
				{
					s_layoutBuffer.Sort(UILayoutComponent.GetLayoutDepthComparison(layoutType));
					
					for (int i = 0; i < s_layoutBuffer.Count; i++)
					{
						IUILayoutComponent layoutComponent = s_layoutBuffer[i];
						if (UnityObjectUtilities.IsNullGeneric(layoutComponent))
						{
							continue;
						}
						
						if (!layoutComponent.IsLayout)
						{
							continue;
						}

						UILayoutData layoutData = layoutComponent.GetUILayoutData();
						
						// Skips components whose behaviour was destroyed or became inactive after
						// it was marked.
						if ( !(layoutData != null && layoutData.SourceBehaviour && layoutData.SourceBehaviour.isActiveAndEnabled) )
						{
							continue;
						}
						
						layoutComponent.Reposition();
					}
				}
				
				int count = s_layoutBuffer.Count; //capture count because we might be adding to layout buffer
				for (int i = 0; i < count; i++)
				{
					IUILayoutComponent layoutComponent = s_layoutBuffer[i];
					if (UnityObjectUtilities.IsNullGeneric(layoutComponent))
					{
						continue;
					}
					
					UILayoutData layoutData = layoutComponent.GetUILayoutData();
					if (layoutData == null || !layoutData.SourceBehaviour )
					{
						continue;
					}

					// Resets both depths to -1 so the next SetDirty is not filtered out as already
					// solved.
					layoutData._UnsetDirty();
				}
				
				count = s_skipLayouts.Count;
				for (int i = 0; i < count; i++)
				{
					IUILayoutComponent layoutComponent = s_skipLayouts[i];
					if (UnityObjectUtilities.IsNullGeneric(layoutComponent))
					{
						continue;
					}
					
					UILayoutData layoutData = layoutComponent.GetUILayoutData();
					if (layoutData == null || !layoutData.SourceBehaviour )
					{
						continue;
					}
					
					layoutData._UnsetDirty();
				}
				
				s_dirtyLayouts.Clear();
				s_layoutBuffer.Clear();
				s_skipLayouts.Clear();
			}
		}
		
		static bool IsDestroyedLayoutComponent(IUILayoutComponent layout)
		{
			return layout.IsNullGeneric()
				|| (layout.GetUILayoutData() == null)
				|| (!layout.GetUILayoutData().SourceBehaviour);
		}

        public static void MarkDirty(IUILayoutComponent layout)
        {
			if (layout.IsNullGeneric())
			{
                // A null component throws, while one whose data or source is gone is quietly
                // ignored below.
                throw new ArgumentNullException("layout");
			}

            var data = layout.GetUILayoutData();

            if (data == null || !data.SourceBehaviour) {
                return;
            }

            // Non-layout or inactive components go to the skip list so their depths still get
            // reset at the end of the frame.
            if ( !layout.IsLayout || !data.SourceBehaviour.isActiveAndEnabled) {
                s_skipLayouts.Add(layout);
                return;
            }

            // HashSet.Add returns false for a repeat, so each component appears only once in the
            // sort buffer.
            if (s_dirtyLayouts.Add(layout)) {
                s_layoutBuffer.Add(layout);
            }
        }

        public static bool IsDirty(IUILayoutComponent layout)
        {
            // Only layouts in the main dirty set count; components on the skip list report false.
            return s_dirtyLayouts.Contains(layout);
        }
		
		public void DirtyAll ()
		{
			// Marks every UILayoutComponent under this object dirty at depth 0 for position and
			// size, passing true as the refresh argument.
			foreach (var g in GetComponentsInChildren<UILayoutComponent>())
			{
				IUILayoutExtender.SetDirty(g, 0, UILayoutData.DependencyAll, true);
			}
		}
	}
}
