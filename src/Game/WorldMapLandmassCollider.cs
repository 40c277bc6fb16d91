/*
 * Holds per-landmass collision settings: the sprite asset name to build collision from, its nav
 * layer (land by default) and whether to add a no-walk boundary.
 */
using UnityEngine;

namespace Game
{

	public class WorldMapLandmassCollider : MonoBehaviour {

		[Tooltip("Sprite image asset to use when generating collision for this landmass.")]
		[AssetByName(typeof(Sprite))]
		public string CollisionSpriteString;

		public WorldMapNavLayer NavLayer = WorldMapNavLayer.Land;

		[Tooltip("If set, generates a No Walk region around the object.")]
		public bool UseNoWalkBoundary = true;
	}
}
