/*
 * One point of interest on the world map overview: a place (its icon changes once visited) or a
 * ship (its captain's icon), placed at the map position of the thing it marks.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIPointOfInterestNode : OnyxBehavior
	{
		public UISprite Icon;

		public PointOfInterest PointOfInterestReference;
		public WorldMapNPC PointOfInterestShipReference;
		public PointOfInterestVisualDataGameData Visuals;
		/// The sprite of a ship's icon.
		public string ShipVisuals;

		public override void CacheComponents()
		{
			base.CacheComponents();
			if (Icon == null)
				Icon = GetComponentInChildren<UISprite>(true);
		}

		public void SetUpIcons(Component target, Vector3 position)
		{
			transform.localPosition = position;
			if (Icon == null)
				return;
			if (target is WorldMapNPC)
				Icon.spriteName = ShipVisuals;
			else if (Visuals != null)
				Icon.spriteName = VisitedIcon(target as PointOfInterest) ? Visuals.VisitedIcon : Visuals.Icon;
		}

		private bool VisitedIcon(PointOfInterest poi)
		{
			return poi != null && poi.HasBeenVisited && !string.IsNullOrEmpty(Visuals.VisitedIcon);
		}
	}
}
