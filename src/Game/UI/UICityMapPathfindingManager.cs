using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
	public class UICityMapPathfindingManager : MonoBehaviour
	{
		private struct PathNode
		{
			public readonly ICityMapLocation Point;
			public readonly UICityMapLink BestPredecessor;
			public readonly float G;

			public PathNode(UICityMapLink from, ICityMapLocation point, float g)
			{
				Point = point;
				BestPredecessor = from;
				G = g;
			}

			public float F { get { return G; } }

			public override string ToString()
			{
				return BestPredecessor.ToString();
			}
		}

		UICityMapRoad[] m_paths;
		UICityMapMapPoint[] m_points;
		UICityMapMapPointsManager m_mapPointsManager;

		List<PathNode> m_openList = new List<PathNode>();
		List<PathNode> m_closedList = new List<PathNode>();

		UICityMapRoad[] Paths { get { FindPathsPoints(); return m_paths; } }
		UICityMapMapPoint[] Points { get { FindPathsPoints(); return m_points; } }

		public UICityMapMapPointsManager MapPointsManager
		{
			get
			{
				if (m_mapPointsManager == null)
				{
					m_mapPointsManager = GetComponentInChildren<UICityMapMapPointsManager>();
				}
				return m_mapPointsManager;
			}
		}

		private void Awake()
		{
			FindPathsPoints();
		}

		void FindPathsPoints()
		{
			if (m_paths != null)
			{
				return;
			} 

			m_paths = GetComponentsInChildren<UICityMapRoad>(true);
			m_points = GetComponentsInChildren<UICityMapMapPoint>(true);

			for (int i = 0; i < m_points.Length; ++i)
			{
				var currPoint = m_points[i];

				for (int j = 0; j < m_paths.Length; ++j)
				{
					if (m_paths[j].A == currPoint || m_paths[j].B == currPoint)
					{
						currPoint.RegisterAttachedRoad(m_paths[j]);
					}
				}
			}
		}

		public UICityMapRoad GetPathByInstanceID(System.Guid id)
		{
			for (int i = 0; i < Paths.Length; i++)
			{
				if (m_paths[i].UniqueID == id)
				{
					return m_paths[i];
				}
			}

			return null;
		}

		public UICityMapPathRoute FindPath(ICityMapLocation from, ICityMapLocation to)
		{
			if (from == null) { throw new System.ArgumentNullException("from"); }
			if (to == null) { throw new System.ArgumentNullException("to"); }

			return FindPath(from, to, MapGameData.Empty);
		}

		public UICityMapPathRoute FindPath(ICityMapLocation from, MapGameData toMap)
		{
			if (from == null) { throw new System.ArgumentNullException("from"); }
			if (toMap.IsNullOrEmpty()) { throw new System.ArgumentNullException("toMap"); }

			return FindPath(from, null, toMap);
		}

		UICityMapPathRoute FindPath(ICityMapLocation from, ICityMapLocation to, MapGameData toMap)
		{
			m_openList.Clear();
			m_closedList.Clear();

			// Clear the traverse flag from all the paths. 
			for (int i = 0; i < Paths.Length; ++i)
			{
				if (m_paths[i] != null)
				{
					m_paths[i].WasTraversed = false;
				}
			}

			m_openList.Add(new PathNode(UICityMapLink.Empty, from, 0));

			while (m_openList.Count > 0)
			{
				var bestNode = m_openList[0];
				m_openList.RemoveAt(0);
				m_closedList.Add(bestNode);

				// destination is this node, we're done...(Intermediate stop.)
				if (to != null && bestNode.Point == to)
				{
					break;
				}

				//Either the target location, or the attached map to the map point. It may be the same map, but in a different location and we don't want to
				//use a location as the target if beeing on a map was our goal.
				var mapPoint = bestNode.Point as UICityMapMapPoint;
				if ((mapPoint != null) &&
					!toMap.IsNullOrEmpty() &&
					!mapPoint.AttachedMap.IsNullOrEmpty() &&
					mapPoint.AttachedMap.ID == toMap.ID)
				{
					break;
				}

				var outboundLinks = bestNode.Point.GetOutboundLinks();

				for (int i = 0; i < outboundLinks.Count; ++i)
				{
					var link = outboundLinks[i];

					if (link.Road == null)
					{
						continue;
					}

					if (link.To.IsLocked)
					{
						continue;
					}

					// Already on the closed list...then skip it...
					if (m_closedList.Any(node => node.Point == link.To))
					{
						continue;
					}

					// Mark it.
					link.Road.WasTraversed = true;

					// this is a new node...
					var addToOpenList = true;

					PathNode newNode = new PathNode(link, link.To, bestNode.G + link.Length);

					// is this node already on the open list?
					for (int openIndex = 0; openIndex < m_openList.Count; ++openIndex)
					{
						var node = m_openList[openIndex];

						// found it...
						if (node.Point == newNode.Point)
						{
							var oldNode = m_openList[openIndex];

							// is my current best node better than this node on the open list?
							if (oldNode.F < newNode.F)
							{
								// yup...don't add this to the open list...
								addToOpenList = false;
							}
							else
							{
								// it's not better...remove the old node...we'll	reinsert it at it's correct place...
								m_openList.RemoveAt(openIndex);
							}
							break;
						}
					}

					// if we need to add it...
					if (addToOpenList)
					{
						// insert it at the right place in the open list...
						for (int j = 0; j <= m_openList.Count; ++j)
						{
							// are we at the end of the open list or less than this node in the list?
							if (j == m_openList.Count || (newNode.F < m_openList[j].F))
							{
								m_openList.Insert(j, newNode);
								break;
							}
						}
					}
				}
			}

			// Compose the path, returning an empty one if no path was found.
			UICityMapPathRoute path = new UICityMapPathRoute();

			ICityMapLocation tracebackPoint;

			// Either we're traceback from the target destination. Or...
			if (to != null)
			{
				tracebackPoint = to;
			}
			// We're trying to get to a random map.
			else
			{
				// Get if it's in the final thing.
				Func<PathNode, bool> predicate = node =>
				{
					var attachedPoint = node.Point as UICityMapMapPoint;
					return attachedPoint != null && attachedPoint.AttachedMap.ID == toMap.ID;
				};

				if (m_closedList.Any(predicate))
				{
					tracebackPoint = m_closedList.First(predicate).Point;
				}
				else
				{
					path.Complete = false;
					return path;
				}
			}

			while (tracebackPoint != from)
			{
				Func<PathNode, bool> predicate = node => node.Point == tracebackPoint;

				if (!m_closedList.Any(predicate))
				{
					// it's broken?
					path.Complete = false;
					return path;
				}

				var pathNode = m_closedList.First(predicate);

				// Add to front...
				path.Links.Insert(0, pathNode.BestPredecessor);

				tracebackPoint = pathNode.BestPredecessor.From;
			}

			// Recalculate the length.
			path.RecalculateLength();

			return path;
		}

		/// <summary>
		/// Checks if the point was part of the closed-in routing.
		/// </summary>
		/// <param name="point">The point to check.</param>
		/// <returns>Whether or not the point was on the path.</returns>
		public bool WasClosed(ICityMapLocation point)
		{
			foreach (var nodeData in m_closedList)
			{
				if (nodeData.Point == point)
				{
					return true;
				}
			}

			return false;
		}
	}
}
