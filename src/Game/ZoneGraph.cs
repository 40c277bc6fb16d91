/*
 * Stores travel points as nodes with one-way weighted links, plus a solved table of predecessors
 * for every start and end pair, indexed in step with the node list. Queries take instance Guids
 * and find the matching node indices. They then walk the predecessor table back from the end to
 * rebuild a route, and report its second node as the next hop or give the stored link distance to
 * it. GetNode makes or reuses nodes, keyed by the unique id string of an InstanceID component. The
 * two draw methods show the current scene's nodes and NavMesh routes.
 */
using Game.GameData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Game {
	[Serializable]
	public class ZoneGraph {
		public enum NodeType {
			SceneTransition,
			StartPoint,
			WayPoint
		}

		[Serializable]
		public class Node {

			public NodeType NodeType;

			public ZoneManager.ReferencedZoneObject NodeZoneObject;
			public List<NodeLink> LinkedNodes = new List<NodeLink>();


			public Node() {
			}

			public static Color GetGuiPathColor() {
				return Color.green;
			}

			/// <summary>
			/// Turns the Walkable area index into a one-bit area mask, the form
			/// NavMesh.CalculatePath takes.
			/// </summary>
			public static int GetPathFindingNavMeshMask() {
				return 1 << NavMesh.GetAreaFromName("Walkable");
			}

			/// <summary>
			/// Sums the lengths of the NavMesh path's corner segments, so corners (0,0,0), (3,0,0),
			/// (3,4,0) give 3 + 4 = 7; it stays 0 when no path is found. Corners are written into
			/// the shared NavMeshUtility.s_corners buffer, and only the returned count of them is
			/// read.
			/// </summary>
			public static float CalculateDistanceBetweenNodes(Node node1, Node node2) {
				float distance = 0;

				NavMeshPath NavMeshPath = new NavMeshPath();
				Vector3 Node1Pos = node1.GetPathDestinationGameObject().transform.position;
				Vector3 Node2Pos = node2.GetPathDestinationGameObject().transform.position;
				if (NavMesh.CalculatePath(Node1Pos, Node2Pos, GetPathFindingNavMeshMask(), NavMeshPath)) {
					Vector3[] Corners = NavMeshUtility.s_corners;
					int CornerCount = NavMeshPath.GetCornersNonAlloc(Corners);

					for (int iPathIndex = 0; iPathIndex < CornerCount - 1; iPathIndex++) {
						distance = distance + Vector3.Distance(Corners[iPathIndex], Corners[iPathIndex + 1]);
					}
				}

				return distance;
			}

			public GameObject GetNodeGameObject() {
				return null;
			}

			/// <summary>
			/// For a scene transition node, the route target is the first party interaction point
			/// of its SceneTransition component. If that point is missing, the object itself is
			/// returned, and an error is collected when s_buildingSceneGraph is true.
			/// </summary>
			public GameObject GetPathDestinationGameObject() {
				GameObject PathDestinationGameObject = GetNodeGameObject();
				if(PathDestinationGameObject != null) {
					if(NodeType == NodeType.SceneTransition) { // Must be a path destination
						SceneTransition SceneTransition = PathDestinationGameObject.GetComponent<SceneTransition>();
						if(SceneTransition != null) {
							if(SceneTransition.PartyInteractionPoints.Length > 0 && SceneTransition.PartyInteractionPoints[0] != null) {
								return SceneTransition.PartyInteractionPoints[0].gameObject;
							} else if(ZoneGraph.s_buildingSceneGraph) {
								ZoneGraph.s_buildErrors.Add("Scene Transition '" + SceneTransition.name + "' has no Party Interaction Points.");
							}
						}
					}
				}

				return PathDestinationGameObject;
			}

			public NodeLink GetNodeLink(Node otherNode) {
				for(int iLoopNodeLinks = 0; iLoopNodeLinks < LinkedNodes.Count; iLoopNodeLinks++) {
					if(LinkedNodes[iLoopNodeLinks].NodeLinkedTo == otherNode) {
						return LinkedNodes[iLoopNodeLinks];
					}
				}

				return null;
			}
	
			/// <summary>
			/// Links are one-way and unique per target: a second link to the same node returns null
			/// and keeps the first link's distance.
			/// </summary>
			public NodeLink CreateNodeLink(Node otherNode, float travelDistance) {
				if(GetNodeLink(otherNode) != null) {
					return null;
				}

				NodeLink newLink = new NodeLink();
				newLink.NodeLinkedTo = otherNode;
				newLink.TravelDistance = travelDistance;
				LinkedNodes.Add(newLink);
				return newLink;
			}

			public Color GetGuiDrawColor() {
				if(NodeType == NodeType.SceneTransition) {
					return Color.red;
				} else if(NodeType == NodeType.StartPoint) {
					return Color.blue;
				} else if(NodeType == NodeType.WayPoint) {
					return Color.cyan;
				} else {
					return Color.cyan;
				}   
			}

			public override string ToString() {
				GameObject pathDest = GetNodeGameObject();
				if(pathDest != null) {
					return pathDest.scene.name + " - " + pathDest.name;
				} else {
					return "Zone Object - No Matching GameObject Found";
				}
			}
		}

		[Serializable]
		public class NodeLink {
			public Node NodeLinkedTo;
			public float TravelDistance;
		}

		[SerializeField]
		private List<Node> m_graphNodes = new List<Node>();


		/// <summary>
		/// One row of the solved table: m_solvedPathsGraph[start].shortestPaths[end].FromNode is
		/// the node before end on the route from start, as GetNodePath reads it.
		/// </summary>
		[Serializable]
		public class ShortPathToNode {
			public List<SolvedGraphNode> shortestPaths = new List<SolvedGraphNode>();
		}

		[Serializable]
		public class SolvedGraphNode {
			public Node FromNode;
			public float MinimumDistance;

			/// <summary>
			/// Starts unsolved, with no predecessor and an infinite distance, so any real distance
			/// is smaller.
			/// </summary>
			public SolvedGraphNode() {
				FromNode = null;
				MinimumDistance = Mathf.Infinity;
			}
		}
		[SerializeField]
		private List<ShortPathToNode> m_solvedPathsGraph = new List<ShortPathToNode>();


		/// <summary>
		/// Squared distances keep the same order as true distances. Only nodes on the given map
		/// count, ties keep the earlier node, and Guid.Empty means no node is on that map.
		/// </summary>
		public Guid GetClosestPathObject(GameData.MapType map, Vector3 position) {
			ZoneManager.ReferencedZoneObject closestNode = null;
			float closestDist = -1.0f;

			for(int iLoopNode = 0; iLoopNode < m_graphNodes.Count; iLoopNode++) {
				if(m_graphNodes[iLoopNode].NodeZoneObject.MapLocation == map) {
					float distance = Vector3.SqrMagnitude(m_graphNodes[iLoopNode].NodeZoneObject.Position - position);
					if(closestNode == null || distance < closestDist) {
						closestNode = m_graphNodes[iLoopNode].NodeZoneObject;
						closestDist = distance;
					}
				}
			}

			if(closestNode == null) {
				return Guid.Empty;
			} else {
				return new Guid(closestNode.InstanceIDGuidString);
			}
		}

		/// <summary>
		/// The route's second node is the next point to travel to. A failed solve yields the
		/// destination twice, so the destination comes back. Equal ids are answered first because
		/// such a route has a single entry.
		/// </summary>
		public Guid GetNextPathObject(Guid instanceIDFrom, Guid instanceIDTo) {
			if(instanceIDFrom == instanceIDTo) {
				return instanceIDTo;
			}

			List<Node> path = GetNodePath(instanceIDFrom, instanceIDTo);
			if(path != null){
				return new Guid(path[1].NodeZoneObject.InstanceIDGuidString);
			} else {
				return Guid.Empty;
			}
		}

		/// <summary>
		/// Returns the TravelDistance of the link from the start node to the first hop, not the
		/// whole route; -1 means no route or no such link.
		/// </summary>
		public float GetDistanceBetweenPathObjects(Guid instanceIDFrom, Guid instanceIDTo) {
			if(instanceIDFrom == instanceIDTo) {
				return 0;
			}

			List<Node> path = GetNodePath(instanceIDFrom, instanceIDTo);
			if(path != null) {
				for(int iLoopLinks = 0; iLoopLinks < path[0].LinkedNodes.Count; iLoopLinks++) {
					if(path[0].LinkedNodes[iLoopLinks].NodeLinkedTo.NodeZoneObject.InstanceIDGuidString == path[1].NodeZoneObject.InstanceIDGuidString) {
						return path[0].LinkedNodes[iLoopLinks].TravelDistance;
					}
				}
			}

			return -1.0f;
		}

		public GameData.MapType GetMapTypeOfPathObject(string instanceID) {
			for(int iPath = 0; iPath < m_graphNodes.Count; iPath++) {
				if(m_graphNodes[iPath].NodeZoneObject.InstanceIDGuidString == instanceID) {
					return m_graphNodes[iPath].NodeZoneObject.MapLocation;
				}
			}
			return GameData.MapType.None;
		}

		public string GetNameOfPathObject(string instanceID) {
			for(int iPath = 0;iPath < m_graphNodes.Count;iPath++) {
				if(m_graphNodes[iPath].NodeZoneObject.InstanceIDGuidString == instanceID) {
					return m_graphNodes[iPath].NodeZoneObject.CachedDebugName;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Because of the else-if, a node matching the start id is never taken as the end. With
		/// repeated ids the last match wins, and an unmatched id stays -1, which gives null.
		/// </summary>
		public List<Node> GetNodePath(Guid instanceIDStringStart, Guid instanceIDStringEnd) {
			string StartNodeID = instanceIDStringStart.ToString(), EndNodeID = instanceIDStringEnd.ToString();

			int nodeIndexStart = -1, nodeIndexEnd = -1;
			for(int iNode = 0; iNode < m_graphNodes.Count; iNode++) {
				if(m_graphNodes[iNode].NodeZoneObject.InstanceIDGuidString == StartNodeID){ 
					nodeIndexStart = iNode; 
				} else if(m_graphNodes[iNode].NodeZoneObject.InstanceIDGuidString == EndNodeID) { 
					nodeIndexEnd = iNode; 
				}
			}

			return GetNodePath(nodeIndexStart, nodeIndexEnd);
		}

		/// <summary>
		/// Walks backwards: it adds the current node, reads its predecessor from the start row, and
		/// moves to that node's index until it reaches the start. A predecessor equal to the
		/// current node means no solved route and returns the destination twice. An exception, such
		/// as a null predecessor, stops the walk and keeps the nodes so far. Example: predecessors
		/// D←C←B←A build D, C, B, then A, reversed to A, B, C, D.
		/// </summary>
		public List<Node> GetNodePath(int startIndex, int endIndex) {
			if(startIndex == -1 || endIndex == -1) {
				return null;
			}
			int PathIndex = endIndex;
			List<Node> nodePath = new List<Node>();
			Node startNode = m_graphNodes[startIndex];
			Node endNode = m_graphNodes[endIndex];
			while(startIndex != PathIndex) {
				try {
					nodePath.Add(endNode);
					Node nextNodePosition = m_solvedPathsGraph[startIndex].shortestPaths[PathIndex].FromNode;
					if(nextNodePosition == endNode) {
						UIDebug.LogOnceOnlyWarning("Zone Graph Error: Could not find path from node: " + m_graphNodes[startIndex].NodeZoneObject.CachedDebugName + " to node: " + m_graphNodes[endIndex].NodeZoneObject.CachedDebugName + ". Returning destination node.", UIDebug.Department.Design, 10.0f);
						nodePath.Clear();
						nodePath.Add(m_graphNodes[endIndex]);
						nodePath.Add(m_graphNodes[endIndex]);
						return nodePath;
					}
					endNode = nextNodePosition;
					for(int node = 0; node < m_graphNodes.Count; node++) {
						if(m_graphNodes[node].NodeZoneObject.InstanceIDGuidString == endNode.NodeZoneObject.InstanceIDGuidString) {
							PathIndex = node;
							break;
						}
					}
				} catch(Exception e) {
					Debug.Log(e);
					break;
				}
			}
			// The loop stops on reaching the start without adding it, so it is added here before
			// the list is reversed to run start to end.
			if(!nodePath.Contains(startNode)) nodePath.Add(startNode);
			nodePath.Reverse();
			return nodePath;
		}

		/// <summary>
		/// When true, GetPathDestinationGameObject collects errors and DrawEditorDebug draws
		/// nothing.
		/// </summary>
		static bool s_buildingSceneGraph = false;
		static List<string> s_buildErrors = new List<string>();
		public IEnumerator CalculateZoneGraph(ZoneGameData zoneData, List<ZoneManager.ReferencedZoneObject> ReferencedZoneObjects) {
			yield break;
		}

		/// <summary>
		/// Fills the zone object from the InstanceID id, the root container's map type, the name
		/// and the position, then appends the node. SceneTransition takes priority over StartPoint,
		/// and anything else becomes a waypoint.
		/// </summary>
		Node CreateNode(GameObject nodeSource) {
			Node newNode = new Node();
			newNode.NodeZoneObject = new ZoneManager.ReferencedZoneObject();
			newNode.NodeZoneObject.InstanceIDGuidString = nodeSource.GetComponent<InstanceID>().GetUniqueIDString();
			newNode.NodeZoneObject.MapLocation = RootObjectContainer.GetParentRootObjectContainer(nodeSource).GetRootMapType();
			newNode.NodeZoneObject.CachedDebugName = nodeSource.gameObject.name;
			newNode.NodeZoneObject.Position = nodeSource.transform.position;

			if(nodeSource.GetComponent<SceneTransition>()) { 
				newNode.NodeType = NodeType.SceneTransition;
			} else if (nodeSource.GetComponent<StartPoint>()) { 
				newNode.NodeType = NodeType.StartPoint;
			} else {
				newNode.NodeType = NodeType.WayPoint;
			}

			m_graphNodes.Add(newNode);

			return newNode;
		}

		/// <summary>
		/// Returns the node with the same unique id or creates one, so each source object maps to
		/// at most one node.
		/// </summary>
		Node GetNode(GameObject nodeSource) {
			for(int iNodes = 0; iNodes < m_graphNodes.Count; iNodes++) {
				if(m_graphNodes[iNodes].NodeZoneObject.InstanceIDGuidString == nodeSource.GetComponent<InstanceID>().GetUniqueIDString()) {
					return m_graphNodes[iNodes];
				}
			}
			return CreateNode(nodeSource);
		}


		/// <summary>
		/// Created on first use and shared by both draw methods.
		/// </summary>
		static NavMeshPath s_debugNavMeshPath;
		/// <summary>
		/// Only nodes on the local scene container's map are drawn: a circle at each route target
		/// in its type colour, and, except for scene transitions, a green NavMesh route to each
		/// linked node.
		/// </summary>
		public void DrawInGameDebug() {
			if(s_debugNavMeshPath == null) {
				s_debugNavMeshPath = new NavMeshPath();

			}

			MapType CurrentMapType = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene).GetRootMapType();
			for(int iNodes = 0; iNodes < m_graphNodes.Count; iNodes++) {
				Node node1 = m_graphNodes[iNodes];
				if(node1.NodeZoneObject.MapLocation != CurrentMapType) {
					continue;
				}

				GameObject node1Destination = node1.GetPathDestinationGameObject();
				if(node1Destination == null) {
					Debug.LogError("No Matching Game Object found for Zone Object: " + node1.NodeZoneObject.CachedDebugName + " in scene: " + node1.NodeZoneObject.MapLocation.ToString() + " with Guid: " + node1.NodeZoneObject.InstanceIDGuidString);
					continue;
				}

				GUIHelper.DrawCircle(node1Destination.transform.position, 1.0f, node1.GetGuiDrawColor());
				if(node1.NodeType == NodeType.SceneTransition) {
					continue;
				}

				for(int iLinks = 0; iLinks < node1.LinkedNodes.Count; iLinks++) {
					GameObject destinationGameObject = node1.LinkedNodes[iLinks].NodeLinkedTo.GetPathDestinationGameObject();
					if(destinationGameObject == null) continue;
					if(NavMesh.CalculatePath(node1Destination.transform.position, destinationGameObject.transform.position, Node.GetPathFindingNavMeshMask(), s_debugNavMeshPath)) {
						Vector3[] Corners = NavMeshUtility.s_corners;
						int CornerCount = s_debugNavMeshPath.GetCornersNonAlloc(Corners);
						// The first line joins the node to the first corner, the loop joins each
						// middle corner to the one before it, and the arrow draws the last
						// segment.
						GUIHelper.DrawLine(node1Destination.transform.position, Corners[0], Node.GetGuiPathColor());
						for(int iPathIndex = 1; iPathIndex < CornerCount - 1; iPathIndex++) {
							GUIHelper.DrawLine(Corners[iPathIndex], Corners[iPathIndex - 1], Node.GetGuiPathColor());
						}
						GUIHelper.DrawArrow(Corners[CornerCount - 2], Corners[CornerCount - 1], Node.GetGuiPathColor());
					}
				}
			}
		}


		public void DrawEditorDebug() {
			if(s_buildingSceneGraph) return;

			if(s_debugNavMeshPath == null) {
				s_debugNavMeshPath = new NavMeshPath();

			}
			// Restored in finally, so a failure mid-draw leaves later gizmos in their previous
			// colour.
			Color oldColor = Gizmos.color;
			try {
				MapType CurrentMapType = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene).GetRootMapType();
				for(int iNodes = 0; iNodes < m_graphNodes.Count; iNodes++) {
					Node node1 = m_graphNodes[iNodes];
					if(node1.NodeZoneObject.MapLocation != CurrentMapType) {
						continue;
					}

					GameObject node1Destination = node1.GetPathDestinationGameObject();
					if(node1Destination == null) {
						Debug.LogError("No Matching Game Object found for Zone Object: " + node1.NodeZoneObject.CachedDebugName + " in scene: " + node1.NodeZoneObject.MapLocation.ToString() + " with Guid: " + node1.NodeZoneObject.InstanceIDGuidString);
						continue;
					}

					Gizmos.color = node1.GetGuiDrawColor();
					GameObject node1Gameobject = node1.GetNodeGameObject();
					if(node1Gameobject != null) {
						GUIHelper.GizmoDrawCircle(node1Gameobject.transform.position, 1.0f);
					}

					if(node1.NodeType == NodeType.SceneTransition) {
						continue;
					}

					for(int iLinks = 0; iLinks < node1.LinkedNodes.Count; iLinks++) {
						GameObject destinationGameObject = node1.LinkedNodes[iLinks].NodeLinkedTo.GetPathDestinationGameObject();
						// Links whose target has no route object are skipped before any path is
						// computed.
						if(destinationGameObject == null) continue;

						Gizmos.color = Node.GetGuiPathColor();
						if(NavMesh.CalculatePath(node1Destination.transform.position, node1.LinkedNodes[iLinks].NodeLinkedTo.GetPathDestinationGameObject().transform.position, Node.GetPathFindingNavMeshMask(), s_debugNavMeshPath)) {
							Vector3[] Corners = NavMeshUtility.s_corners;
							int CornerCount = s_debugNavMeshPath.GetCornersNonAlloc(Corners);
							Gizmos.DrawLine(node1Destination.transform.position, Corners[0]);
							for(int iPathIndex = 1; iPathIndex < CornerCount - 1; iPathIndex++) {
								Gizmos.DrawLine(Corners[iPathIndex], Corners[iPathIndex - 1]);
							}
							Gizmos.DrawLine(Corners[CornerCount - 2], Corners[CornerCount - 1]);
						}

						GameObject linkedNode = node1.LinkedNodes[iLinks].NodeLinkedTo.GetNodeGameObject();
						if(linkedNode != null) {
							Gizmos.color = node1.LinkedNodes[iLinks].NodeLinkedTo.GetGuiDrawColor();
							GUIHelper.GizmoDrawTextShadowed(linkedNode.transform.position, linkedNode.name, Color.black);
						}
					}
				}
			}finally {
				Gizmos.color = oldColor;
			}
		}
	}
}
