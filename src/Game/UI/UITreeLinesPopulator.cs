/*
 * Draws tree connector lines: each AddLine call activates a pooled clone, ties it to the two
 * nodes, and aims and stretches it between two points.
 */
using UnityEngine;
using System;

namespace Game.UI
{
	[ClassTooltip("Component that can populate sprite lines between pairs of points.")]
	public class UITreeLinesPopulator : UIPopulator
	{
		public void AddLine(UITreeNode nodeA, UITreeNode nodeB, Vector2 a, Vector2 b)
		{
			var line = ActivateClone<UITreeLine>();
			line.Parent = nodeA;
			line.Child = nodeB;

			var direction = b - a;
			var length = direction.magnitude;
			direction.Normalize();

			line.transform.localPosition = a;
			// The sprite runs along local -Y, so a=(0,0), b=(0,-100) needs no rotation and gets Y
			// scale 100.
			line.transform.localRotation = Quaternion.FromToRotation(new Vector3(0, -1, 0), direction);
			line.transform.localScale = new Vector3(line.transform.localScale.x, length, 1); // Correct length based on distance between nodes
			line.ActiveLine.SetActive(false);
			line.DeactiveLine.SetActive(true);
		}
	}
}
