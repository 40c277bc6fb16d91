/*
 * Lays out nodes from a pool of UITreeNode clones into a tree of rows. Reposition lets each root
 * node lay out its own subtree, sorts the roots by row, and moves each root along the other axis
 * until its bounds clear every earlier root plus SubtreePadding. Rows are turned into positions
 * with RowHeight: downward for Vertical, rightward for Horizontal. Listeners hear about a relayout
 * before it runs and about a full clear after it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	public class UITree : UIPopulator
	{
		public enum Orientation
		{
			Vertical,
			Horizontal
		}

		[Tooltip("Minimum padding between two cells in the same subtree.")]
		public int NodePadding = 8;

		[Tooltip("Minimum padding between two subtrees.")]
		public int SubtreePadding = 22;

		public UITree.Orientation Oriented;

		[SerializeField]
		[Tooltip("The height of one row in this tree.")]
		public int RowHeight = 70;

		[Tooltip("Set object to deactive if we have no children.")]
		public GameObject HideIfEmpty;

		public Onyx.OnyxEvent<UITree, GameObject> OnReposition = new Onyx.OnyxEvent<UITree, GameObject>();
		public Onyx.OnyxEvent<UITree, GameObject> OnRemoveAll = new Onyx.OnyxEvent<UITree, GameObject>();

		/// <summary>
		/// Rebuilt on every Reposition; only nodes without a parent are listed.
		/// </summary>
		private List<UITreeNode> m_topLevelChildren = new List<UITreeNode>();

		public UITreeNode AddNode(UITreeNode parent, int row)
		{
			UITreeNode child = this.ActivateClone<UITreeNode>();
			child.Initialize(this, parent, row);
			if (parent)
			{
				parent.AddChild(child);
			}
			return child;
		}

		public void RemoveNode(UITreeNode node)
		{
			// Nodes that aren't clones of this tree (index below 0) are ignored.
			int index = this.GetCloneIndex(node.gameObject);

			if (index >= 0)
			{
				this.RemoveClone(index);
			}
		}

		public void RemoveAllClones()
		{
			// Runs from the end so removing a clone doesn't shift the indexes still to be visited.
			for (int i = m_clones.Count - 1; i >= 0; i--)
			{
				this.RemoveClone(i);
			}
			OnRemoveAll.Trigger(this, this.gameObject);
		}

		public void Reposition()
		{
			// Triggered before any node moves, so listeners can change the tree before layout.
			this.OnReposition.Trigger(this, this.gameObject);
			this.m_topLevelChildren.Clear();
			foreach (GameObject child in this.ActiveChildren)
			{
				var node = child.GetComponent<UITreeNode>();
				if (node.Parent == null)
				{
					this.m_topLevelChildren.Add(node);
					
					if (this.Oriented == Orientation.Vertical)
					{
						node.RepositionVertical();
					}
					else
					{
						node.RepositionHorizontal();
					}
				}
			}

			// Sorted by row so lower-row roots are placed first, and later roots move around them.
			this.m_topLevelChildren.Sort((UITreeNode a, UITreeNode b) => (a.Row - b.Row));

			for (int i = 0; i < this.m_topLevelChildren.Count; i++)
			{
				var node = this.m_topLevelChildren[i];
				// Vertical roots start at x 0 in their row. Horizontal roots start with their top
				// edge at y 0.
				var pos = (this.Oriented == Orientation.Vertical) ? new Vector2(0, node.Row) : new Vector2(node.Row, -node.RelativeBounds.TopSideHeight);

				bool isIntersection = true;
				int iterations = 100;
				while (isIntersection)
				{
					isIntersection = false;
					for (int j = 0; j < i; j++)
					{
						var boundsJ = this.m_topLevelChildren[j].RelativeBounds;
						var boundsI = node.RelativeBounds;

						if (this.Oriented == Orientation.Vertical)
						{
							boundsJ.OriginPosition.x += this.m_topLevelChildren[j].transform.localPosition.x;
							boundsI.OriginPosition.x += pos.x;

							if (boundsJ.Intersects(boundsI))
							{
								pos.x = boundsJ.Right + (boundsI.LeftSideWidth + this.SubtreePadding);
								isIntersection = true;
							}
						}
						else
						{
							boundsJ.OriginPosition.y += this.m_topLevelChildren[j].transform.localPosition.y;
							boundsI.OriginPosition.y += pos.y;

							if (boundsJ.Intersects(boundsI))
							{
								pos.y = boundsJ.Top - (boundsI.TopSideHeight + this.SubtreePadding);
								isIntersection = true;
							}
						}
					}

					iterations--;
					// Stops after 100 passes and logs an error; the root is then placed at its
					// last tried position even if it still overlaps.
					if (iterations <= 0)
					{
						Debug.LogError("Tree layout timed out.", this);
						break;
					}
				}

				// Only the row axis is scaled by RowHeight. Example: row 2 with RowHeight 70 gives
				// y -140 in Vertical and x 140 in Horizontal.
				node.transform.localPosition = (this.Oriented == Orientation.Vertical) 
					? new Vector3(pos.x, -pos.y * this.RowHeight, 0) 
					: new Vector3(pos.x * this.RowHeight, pos.y, 0);
			}
		}
	}
}
