/*
 * A vertex-list shape on the world map carrying a nav layer, its depth and a no-walk flag, drawn
 * on the horizontal plane through its position.
 */
using UnityEngine;
using Onyx;

namespace Game
{
	public class WorldMapNavShape : BaseVertList
	{
		public int NavLayerDepth;
		public WorldMapNavLayer NavLayer = WorldMapNavLayer.Land;
		public bool UseNoWalkBoundary = true;

		public override Plane GetDrawPlane()
		{
			return new Plane(Vector3.up, transform.position);
		}
	}
}
