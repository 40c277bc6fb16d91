/*
 * Marks a point partway along a road so that a path search can start from it, with links out to
 * both ends of that road.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Game.UI
{
	public class UICityMapRoadLocation : ICityMapLocation
	{
		public readonly UICityMapRoad Road;
		public readonly float Distance;

		ReadOnlyCollection<UICityMapLink> m_outboundLinksReadOnly;

		public UICityMapRoadLocation(UICityMapRoad road, float distance)
		{
			Road = road;
			Distance = distance;
			// The link lengths split the road at Distance, measured from A: a road of 10 with
			// Distance 3 gives 3 to A and 7 to B.
			m_outboundLinksReadOnly = new ReadOnlyCollection<UICityMapLink>(
				new List<UICityMapLink>
				{
					new UICityMapLink(this, Road.A, road, Distance),
					new UICityMapLink(this, Road.B, road, road.Distance - Distance),
				}
			);
		}

		public Vector2 GetLocalPosition()
		{
			return Road.SampleByDistance(Distance);
		}

		public ReadOnlyCollection<UICityMapLink> GetOutboundLinks()
		{
			return m_outboundLinksReadOnly;
		}

		public bool IsLocked
		{
			// Always false, so a search never drops links that lead here.
			get { return false; }
		}
	}
}
