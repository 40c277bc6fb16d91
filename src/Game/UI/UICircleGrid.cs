/*
 * Arranges children on a circle of Radius around this transform, optionally rotating each one to
 * its angle. Reposition rebuilds the child list and works out a start angle and a step in degrees
 * from the style, arc, margins and direction. It then places each child at the cosine and sine of
 * the running angle. Late update marks position dirty when the active child count changes, and
 * validation marks everything dirty.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ExecuteInEditMode]
	public class UICircleGrid : UILayoutComponent
	{
		[Tooltip("If false, the first element will be positioned at the extreme of the arc.")]
		public bool FrontMargin = true;
		[Tooltip("If false, the last element will be positioned at the extreme of the arc.")]
		public bool BackMargin = true;

		[Tooltip("For Even layouts, the arc to keep the elements in, in degrees.")]
		public Range1D Arc = new Range1D(0, 360);
		[Tooltip("The radius of the circle to lay out.")]
		public float Radius = 100;
		public Style LayoutStyle;
		[Tooltip("For Float layouts, the width of each element (in degrees).")]
		public float Width = 60;
		
		[Tooltip("Controls which direction the elements lay out in.")]
		public Arrangement Direction;

		[Tooltip("If set, rotates the children to face the center of the circle.")]
		public bool RotateChildren;
		[Tooltip("Offset (degrees) to apply to child rotations.")]
		public float ChildRotationOffset;
		
		/// <summary>
		/// Children are sorted by name only when this is set. Invert reverses that sorted order and
		/// has no effect otherwise.
		/// </summary>
		public bool sorted;
		public bool invert;
		public bool hideInactive = true;
		
		/// <summary>
		/// Rebuilt by FindChildren on awake and on each Reposition; ChildCount and GetChildPosition
		/// read it.
		/// </summary>
		private List<Transform> m_childList = new List<Transform>();
		private int m_oldChildCount;

		public enum Style
		{
			Even,
			Float
		}
		
		public enum Arrangement
		{
			Clockwise,
			CounterClockwise
		}

		public int ChildCount { get { return m_childList.Count; } }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			FindChildren();
		}

		protected override void OnyxValidate()
		{
			base.OnyxValidate();
			IUILayoutExtender.SetDirty(this, 0, UILayoutData.DependencyAll);
		}
		
		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();
			int count = HierarchyUtility.CountActiveChildren(transform);
			if(count != m_oldChildCount)
			{
				m_oldChildCount = count;
				IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Position);
			}
		}
		
		/// <summary>
		/// Returns the local x and y of the child at index, from the last rebuild; index must be
		/// below ChildCount.
		/// </summary>
		public Vector2 GetChildPosition(int index)
		{
			return m_childList[index].localPosition;
		}

		private void FindChildren()
		{
			m_childList.Clear();
			for(int i = 0; i < transform.childCount; ++i)
			{
				Transform t = transform.GetChild(i);
				if (t)
				{
					// With hideInactive set, inactive children are left out, so they take no angle
					// slot.
					if(!hideInactive || NGUITools.GetActive(t.gameObject))
					{
						m_childList.Add(t);
					}
				}
			}
			if(sorted)
			{
				m_childList.Sort(UIGrid.SortByName);
				if(invert)
				{
					m_childList.Reverse();
				}
			}
		}

		public override void Reposition()
		{
			FindChildren();
			
			float angleStep;
			float currentAngle;

			switch(LayoutStyle)
			{
				case Style.Even:
					// Even spreads the arc over the gaps between children, plus half a gap for
					// each enabled margin. For example, 4 children with both margins on an arc of
					// 0 to 360, counter-clockwise, give 4 gaps of 90 starting at 45: 45, 135, 225,
					// 315. Without margins, the same children get 3 gaps of 120 starting at 0.
					float numElements = ChildCount - 1;
					if(FrontMargin) numElements += 0.5f;
					if(BackMargin) numElements += 0.5f;
					// One child with no margins leaves zero gaps, so the step is zero rather than
					// a division by zero. Clockwise negates the step.
					angleStep = numElements == 0 ? 0 :
						(Direction == Arrangement.CounterClockwise ? 1 : -1) * Arc.Size / numElements;
					if(FrontMargin)
					{
						if(Direction == Arrangement.CounterClockwise)
						{
							currentAngle = Arc.Min + angleStep * 0.5f;
						}
						else
						{
							// The step is negative here, so adding half of it moves inward from
							// Arc.Max. For example, 360 - 45 = 315.
							currentAngle = Arc.Max + angleStep * 0.5f;
						}
					}
					else
					{
						if(Direction == Arrangement.CounterClockwise)
						{
							currentAngle = Arc.Min;
						}
						else
						{
							currentAngle = Arc.Max;
						}
					}
					break;
				// Float ignores the child count: each child takes Width degrees, and children past
				// the arc end keep going round the circle.
				case Style.Float:
					if(Direction == Arrangement.CounterClockwise)
					{
						angleStep = Width;
						if(FrontMargin) {
							currentAngle = Arc.Min + Width * 0.5f;
						} else {
							currentAngle = Arc.Min;
						}
					}
					else
					{
						angleStep = -Width;
						if(FrontMargin) {
							currentAngle = Arc.Max - Width * 0.5f;
						}
						else
						{
							currentAngle = Arc.Max;
						}
					}
					break;
				default: throw new NotImplementedException();
			}
			// Sin and Cos take radians, so both values are converted once before the loop.
			currentAngle *= Mathf.Deg2Rad;
			angleStep *= Mathf.Deg2Rad;
			
			
			for (int i = 0, imax = m_childList.Count; i < imax; ++i)
			{
				Transform t = m_childList[i];
				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

				float z = t.localPosition.z;
				// Only x and y are set; each child keeps its own z.
				t.localPosition = new Vector3(Mathf.Cos(currentAngle) * Radius, Mathf.Sin(currentAngle) * Radius, z);
				if(RotateChildren)
				{
					// The child's angle in degrees plus ChildRotationOffset, about the z axis.
					t.localRotation = Quaternion.AngleAxis(currentAngle * Mathf.Rad2Deg + ChildRotationOffset, Vector3.forward);
				}

				currentAngle += angleStep;
			}
		}
	}
}
