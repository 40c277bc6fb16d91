/*
 * Lays out a tree of UI nodes recursively and joins each parent to its children with lines.
 * Initialize clears a node's children and reparents its transform, and AddChild then fills the
 * child list. RepositionVertical or RepositionHorizontal, called on the root, makes each node lay
 * out its children first so their RelativeBounds are ready. The node then places the children
 * around a centre child, adds one line per child and stores its own bounds for its parent to read.
 * A row difference times the owner's RowHeight gives each child's offset along the depth axis.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;
using System;
using Game.GameData;
using System.Collections.ObjectModel;

namespace Game.UI
{
	public class UITreeNode : OnyxBehavior
	{
		[SerializeField] [Tooltip("Bounds Parent containing this node's local content.")]
		UIBoundsParent				m_selfContent;

		[SerializeField]
		TreeNodeAlignment			m_childAlignment;
			
		[SerializeField]
		UITreeLinesPopulator		m_lines;

		[SerializeField]
		Transform					m_linesReciever;

		UITree						m_owner;
		List<UITreeNode>			m_children			= new List<UITreeNode>();
		/// <summary>
		/// Built once over the live list; Initialize clears m_children rather than replacing it, so
		/// this wrapper keeps reflecting it.
		/// </summary>
		ReadOnlyCollection<UITreeNode> m_childrenReadOnly;
		public SkewedBounds2D		m_relativeBounds;

		public UITree				Owner				{ get { return m_owner; } }
		public UITreeNode 			Parent				{ get; private set; }
		public int 					Row					{ get; private set; }
		public UITreeLinesPopulator Lines				{ get { return m_lines; } }

		public int					ChildCount			{ get { return m_children.Count; } }
		public ReadOnlyCollection<UITreeNode> Children
		{
			get
			{
				if (m_childrenReadOnly == null)
				{
					m_childrenReadOnly = new ReadOnlyCollection<UITreeNode> (m_children);
				}
				return m_childrenReadOnly;
			}
		}

		public SkewedBounds2D		RelativeBounds		{ get { return m_relativeBounds; } }

		public void Initialize(UITree tree, UITreeNode parent, int row)
		{
			m_owner = tree;
			m_children.Clear ();
			Row = row;

			SetParent (parent);
		}

		/// <summary>
		/// Without a parent node the transform goes under the owner's ParentObject; with neither,
		/// the transform's parent is left unchanged.
		/// </summary>
		public void SetParent(UITreeNode parent)
		{
			Parent = parent;
			if (Parent)
			{
				transform.parent = Parent.transform;
			}
			else if (Owner != null && Owner.ParentObject != null)
			{
				transform.parent = Owner.ParentObject.transform;
			}
		}

		public void AddChild(UITreeNode child)
		{
			m_children.Add (child);
		}

		public void RepositionVertical()
		{
			m_lines.Populate ();

			// First space nodes' x positions
			if (m_children.Count == 0)
			{
				// A leaf takes its width from its own content bounds once they are repositioned.
				m_selfContent.Reposition ();
				this.m_relativeBounds = new SkewedBounds2D(new Vector2(0, Row), m_selfContent.Bounds.size.x, 0);
				return;
			}

			float minBound = float.MaxValue;
			float maxBound = 0;
			for (int i = 0; i < m_children.Count; i++)
			{
				// Children are laid out first so their RelativeBounds are current before this node
				// reads them.
				m_children [i].RepositionVertical ();
				minBound = Mathf.Min (minBound, m_children [i].RelativeBounds.Top);
				maxBound = Mathf.Max (maxBound, m_children [i].RelativeBounds.Bottom);
			}

			// put self in list for bound caculations, position properly later
			minBound = Mathf.Min (minBound, Row);
			maxBound = Mathf.Max (maxBound, Row);

			float left;
			float right;

			switch (m_childAlignment)
			{
			case TreeNodeAlignment.CenteredSnapped:
				// centerIndex picks the middle child, the left of the two middles for an even
				// count: 3 or 4 children both give index 1.
				int centerIndex = (m_children.Count - 1) / 2;
				// The centre child sits straight below at x 0; row 3 under row 1 with RowHeight
				// 100 puts it at y -200.
				int diff = (m_children [centerIndex].Row - Row) * Owner.RowHeight;
				m_children [centerIndex].transform.localPosition = new Vector3 (0, -diff);
				left = m_children [centerIndex].RelativeBounds.Left;

				// Children left of the centre pack leftward with NodePadding gaps: with left -50,
				// padding 10 and a right side width of 30, the child lands at x -90, and a left
				// side width of 40 moves left to -130.
				for (int i = centerIndex - 1; i >= 0; i--)
				{
					var currentNode = m_children [i];

					currentNode.transform.localPosition = new Vector3 (
						left - (Owner.NodePadding + currentNode.RelativeBounds.RightSideWidth),
						-(currentNode.Row - Row) * Owner.RowHeight);

					left = currentNode.transform.localPosition.x - currentNode.RelativeBounds.LeftSideWidth;
				}

				right = m_children [centerIndex].RelativeBounds.Right;

				// Right of the centre the same packing mirrors rightward, pushing right outward.
				for (int i = centerIndex + 1; i < m_children.Count; i++)
				{
					var currentNode = m_children [i];

					currentNode.transform.localPosition = new Vector3 (
						right + (Owner.NodePadding + currentNode.RelativeBounds.LeftSideWidth),
						-(currentNode.Row - Row) * Owner.RowHeight);

					right = currentNode.transform.localPosition.x + currentNode.RelativeBounds.RightSideWidth;
				}
				break;
			default:
				throw new NotImplementedException ();
			}

			// Each line runs from the line populator's local position to the child's local
			// position plus its m_linesReciever offset.
			foreach (var child in m_children)
			{
				m_lines.AddLine (
					this, 
					child, 
					m_lines.transform.localPosition, 
					child.transform.localPosition + child.m_linesReciever.localPosition);
			}

			var relativeBounds = new SkewedBounds2D (new Vector2 (0, Row), left, right, minBound, maxBound);
			// The x offset is measured from the first child's left edge in this node's space.
			relativeBounds.Offset.x = relativeBounds.Width / 2 + m_children[0].RelativeBounds.Left + m_children[0].transform.localPosition.x;
			relativeBounds.Offset.y = relativeBounds.Height / 2;

			this.m_relativeBounds = relativeBounds;
		}

		public void RepositionHorizontal()
		{
			m_lines.Populate ();

			// First space nodes' x positions
			if (m_children.Count == 0)
			{
				// A horizontal leaf takes its height, not its width, from its content.
				m_selfContent.Reposition ();
				this.m_relativeBounds = new SkewedBounds2D(new Vector2(Row, 0), 0, m_selfContent.Bounds.size.y);
				return;
			}

			float minBound = float.MaxValue;
			float maxBound = 0;
			for (int i = 0; i < m_children.Count; i++)
			{
				m_children [i].RepositionHorizontal ();
				minBound = Mathf.Min (minBound, m_children [i].RelativeBounds.Left);
				maxBound = Mathf.Max (maxBound, m_children [i].RelativeBounds.Right);
			}

			// put self in list for bound caculations, position properly later
			minBound = Mathf.Min (minBound, Row);
			maxBound = Mathf.Max (maxBound, Row);

			float top;
			float bottom;

			switch (m_childAlignment)
			{
			case TreeNodeAlignment.CenteredSnapped:
				int centerIndex = (m_children.Count - 1) / 2;
				int diff = (m_children [centerIndex].Row - Row) * Owner.RowHeight;
				m_children [centerIndex].transform.localPosition = new Vector3 (diff, 0);
				top = m_children [centerIndex].RelativeBounds.Top;

				// Mirror of the vertical case on the other axis: row offsets go along x, children
				// after the centre stack downward and earlier ones stack upward.
				for (int i = centerIndex + 1; i < m_children.Count; i++)
				{
					var currentNode = m_children [i];

					currentNode.transform.localPosition = new Vector3 (
						(currentNode.Row - Row) * Owner.RowHeight,
						top - (Owner.NodePadding + currentNode.RelativeBounds.TopSideHeight));

					top = currentNode.transform.localPosition.y - currentNode.RelativeBounds.BottomSideHeight;
				}

				bottom = m_children [centerIndex].RelativeBounds.Bottom;

				for (int i = centerIndex - 1; i >= 0; i--)
				{
					var currentNode = m_children [i];

					currentNode.transform.localPosition = new Vector3 (
						(currentNode.Row - Row) * Owner.RowHeight,
						bottom + (Owner.NodePadding + currentNode.RelativeBounds.BottomSideHeight));

					bottom = currentNode.transform.localPosition.y + currentNode.RelativeBounds.TopSideHeight;
				}
				break;
			case TreeNodeAlignment.Centered:
				float height = 0;

				for (int i = 0; i < m_children.Count; i++)
				{
					height += m_children [i].RelativeBounds.Height;
				}
				// Total height is the children's heights plus NodePadding between neighbours:
				// heights 40 and 60 with padding 10 give 110, so top is -55 and bottom 55.
				height += (m_children.Count - 1) * Owner.NodePadding;

				float runningTop = -height / 2;
				top = runningTop;
				bottom = top + height;

				// Stacking starts at -height/2 from the last child, so the last child ends lowest:
				// child 1 sits at -55 plus its top side height, then the running top moves to 15
				// for child 0.
				for (int i = m_children.Count - 1; i >= 0; i--)
				{
					var currentNode = m_children [i];

					currentNode.transform.localPosition = new Vector3 (
						(currentNode.Row - Row) * Owner.RowHeight,
						(runningTop + currentNode.RelativeBounds.TopSideHeight));
					
					runningTop += currentNode.RelativeBounds.Height + Owner.NodePadding;
				}
				break;
			default:
				throw new NotImplementedException ();
			}

			foreach (var child in m_children)
			{
				m_lines.AddLine (
					this, 
					child, 
					m_lines.transform.localPosition, 
					child.transform.localPosition + child.m_linesReciever.localPosition);
			}

			var relativeBounds = new SkewedBounds2D (new Vector2 (Row, 0), minBound, maxBound, top, bottom);
			relativeBounds.Offset.x = relativeBounds.Width / 2;
			// The y offset is measured from the first child's bottom edge.
			relativeBounds.Offset.y = m_children[0].RelativeBounds.Bottom + m_children[0].transform.localPosition.y - relativeBounds.Height / 2;

			this.m_relativeBounds = relativeBounds;
		}
	}
}
