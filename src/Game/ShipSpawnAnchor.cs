/*
 * Tags a ship child transform so spawn points can align on it.
 */
using Onyx;
using UnityEngine;

namespace Game
{
	public class ShipSpawnAnchor : OnyxBehavior
	{
		public ShipSpawnAnchorType		AnchorType;
	}
}
