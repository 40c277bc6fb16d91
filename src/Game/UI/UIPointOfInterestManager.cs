/*
 * Creates one icon node for each living, enabled point of interest and each active world-map ship,
 * then toggles and repositions those nodes every frame. PlacePointsOfInterest must be called
 * before anything appears, because the update loop does nothing while the node list is null. Each
 * rebuild removes the death handlers, destroys the old nodes, and subscribes again, so one death
 * rebuilds the whole set. Positions come from the parent IAreaMapWindow found on awake, which
 * converts world positions into UI coordinates.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Manager for UI point of interest icons.
	/// </summary>
	public class UIPointOfInterestManager : OnyxBehavior
	{
		public GameObject PointOfInterestPrefab;
		/// <summary>
		/// Used in place of the configured visual for companion points whose PartyMember is missing
		/// or disabled.
		/// </summary>
		public PointOfInterestVisualDataGameDataReference PotentialCompanionPointOfInterestVisualData;

		/// <summary>
		/// Stays null until the first PlacePointsOfInterest call, and holds both point-of-interest
		/// and ship nodes.
		/// </summary>
		private List<UIPointOfInterestNode> m_pointsOfInterest;
		private IAreaMapWindow m_parent;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_parent = GetComponentInParent<IAreaMapWindow>();
		}

		protected override void OnyxDestroy()
		{
			// Removing the handlers here stops Health components from keeping OnDeath delegates
			// that point at this destroyed manager.
			if(m_pointsOfInterest != null)
			{
				UnsubscribePointsOfInterest();
				m_pointsOfInterest.Clear();
			}

			base.OnyxDestroy();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			if(m_pointsOfInterest == null)
			{
				// There are no points of interest. Nothing to do.
				return;
			}

			// The legend filters icons only while the overview window exists and is visible;
			// otherwise fog and ship visibility alone decide.
			bool showLegend = UISingletonHudWindow<UIWorldMapOverviewManager>.Instance != null && UISingletonHudWindow<UIWorldMapOverviewManager>.Instance.IsVisible;
			for(int i = 0; i < m_pointsOfInterest.Count; i++)
			{
				// Handle toggles for the points of interest
				UIPointOfInterestNode node = m_pointsOfInterest[i];
				// A node shows if its point of interest is revealed in fog or its ship is visible,
				// and a node with neither reference stays hidden.
				bool visible = (node.PointOfInterestReference != null && node.PointOfInterestReference.IsRevealedInFog)
					|| (node.PointOfInterestShipReference != null && node.PointOfInterestShipReference.IsVisible);
				if(showLegend)
				{
					// Legend toggles are keyed by sprite name, so all nodes that share a sprite
					// switch together.
					visible = visible && UISingletonHudWindow<UIWorldMapOverviewManager>.Instance.Legend.GetToggleState(node.Icon.spriteName);
				}

				node.gameObject.SetActive(visible);
				// Testing activeInHierarchy also skips nodes under a hidden parent, so no position
				// work is done for icons that cannot be seen.
				if(node.gameObject.activeInHierarchy)
				{
					// Update the location of the point of interest.
					node.transform.localPosition = m_parent.WorldToUiPosition(node.PointOfInterestReference != null ? node.PointOfInterestReference.transform.position : node.PointOfInterestShipReference.transform.position);
				}
			}
		}

		private void UnsubscribePointsOfInterest()
		{
			if(m_pointsOfInterest == null)
			{
				return;
			}

			foreach(UIPointOfInterestNode node in m_pointsOfInterest)
			{
				if(node == null || (node.PointOfInterestReference == null && node.PointOfInterestShipReference == null))
				{
					continue;
				}

				if (node.PointOfInterestReference != null)
				{
					Health health = node.PointOfInterestReference.GetComponent<Health>();
					if (health != null)
					{
						// Only point-of-interest nodes subscribed to OnDeath, so ship nodes have
						// nothing to remove.
						health.OnDeath -= OnPOIDeath;
					}
				}
			}
		}

		private void OnPOIDeath(GameObject objSource, CombatEventArgs args)
		{
			// Death of point of interest, rebuild the UI points of interest.
			PlacePointsOfInterest();
		}

		public void PlacePointsOfInterest()
		{
			// Create a set of point of interest instances
			if(m_pointsOfInterest == null)
			{
				m_pointsOfInterest = new List<UIPointOfInterestNode>();
			}

			// Unsubscribing first keeps the handlers from being added twice, because the loop
			// below subscribes again to every surviving Health.
			UnsubscribePointsOfInterest();

			// Clear any already placed points of interest
			foreach(UIPointOfInterestNode node in m_pointsOfInterest)
			{
				if(node != null)
				{
					NGUITools.Destroy(node.gameObject);
				}
			}
			m_pointsOfInterest.Clear();

			// An entry is skipped when it is null, disabled, or has no visual data, or when no
			// IAreaMapWindow parent exists to convert its position.
			foreach(PointOfInterest poi in PointOfInterest.AllPointsOfInterest)
			{
				// Get this object's point of interest, if it has one.
				// If it doesn't, or it does but it's disabled, or it doesn't have visuals set up, skip.
				if(poi == null || !poi.isActiveAndEnabled || DataReference.IsNullOrEmpty(poi.Visuals) || DataObject.IsNullOrEmpty(poi.Visuals.Data) || m_parent == null)
				{
					continue;
				}

				Health health = poi.GetComponent<Health>();
				if (health != null)
				{
					// Dead points of interest get neither an icon nor a death handler.
					if (health.IsDead)
					{
						continue;
					}
					
					health.OnDeath += OnPOIDeath;
				}

				// Create a new point of interest from the prefab.
				PointOfInterestVisualDataGameData visual = poi.Visuals.Data;
				// The potential-companion visual applies only when that reference is set and the
				// PartyMember is missing or disabled; otherwise the configured visual stays.
				if (poi.Visuals.Type == PointOfInterestType.Companion)
				{
					// If the companion is potential, use potential visual.
					PartyMember companion = poi.GetComponent<PartyMember>();
					if (!DataReference.IsNullOrEmpty(PotentialCompanionPointOfInterestVisualData))
					{
						if (companion == null || !companion.enabled)
						{
							visual = PotentialCompanionPointOfInterestVisualData.Data;
						}
					} 
				}

				// The prefab must carry a UIPointOfInterestNode, because the result is used
				// without a null check.
				GameObject newObject = NGUITools.AddChild(gameObject, PointOfInterestPrefab);

				UIPointOfInterestNode node = newObject.GetComponent<UIPointOfInterestNode>();
				node.PointOfInterestReference = poi;
				node.Visuals = visual;

				Vector3 position = m_parent.WorldToUiPosition(poi.transform.position);
				node.SetUpIcons(poi, position);

				m_pointsOfInterest.Add(node);
			}

			// Ships are also skipped under an inactive parent, and they get no death subscription,
			// so a ship's removal waits for the next rebuild.
			foreach(WorldMapNPC wmNPC in WorldMapNPC.AllWorldMapNPCs)
			{
				// Skip ships that are missing, disabled or inactive.
				if(wmNPC == null || !wmNPC.enabled || !wmNPC.gameObject.activeInHierarchy || m_parent == null)
				{
					continue;
				}

				GameObject newObject = NGUITools.AddChild(gameObject, PointOfInterestPrefab);
				UIPointOfInterestNode node = newObject.GetComponent<UIPointOfInterestNode>();
				node.PointOfInterestShipReference = wmNPC;
				// The ship's icon comes from its captain's data, so every placed ship needs
				// ShipCaptain data.
				node.ShipVisuals = wmNPC.ShipCaptain.Data.PointOfInterestIcon;

				Vector3 position = m_parent.WorldToUiPosition(wmNPC.transform.position);
				node.SetUpIcons(wmNPC, position);

				m_pointsOfInterest.Add(node);
			}
		}
	}
}
