/*
 * Holds the active and inactive line objects and the parent and child nodes that one tree
 * connector links.
 */
using UnityEngine;

namespace Game.UI
{
	public class UITreeLine : Onyx.OnyxBehavior
	{
		public GameObject ActiveLine;
		public GameObject DeactiveLine;
		public UITreeNode Parent;
		public UITreeNode Child;
	}
}
