using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
  public class PathingDoorNetwork
  {
    private class PathLink
    {
      public Node m_linkedNode = null;
      public float m_distance = 0.0f;

      public PathLink()
      {
      }

      public void Clear()
      {
        m_linkedNode = null;
        m_distance = 0.0f;
      }
    }

    private class Node
    {
      public Vector3 m_position = Vector3.zero; // Center of the interaction object we're navigating to or our own location.
      public Vector3 m_interactionPoint1 = Vector3.zero; // Front or left side of door.
      public Vector3 m_interactionPoint2 = Vector3.zero; // Back or right side of door.
      public bool m_valid = false;
      public bool m_interactionObject = false; // True if this node is a door or container.
      public bool m_open = false; // node is in the open list.
      public bool m_closed = false; // node was visited and is no longer needed in the open list.
      public float m_pathingDistance = 0.0f; // The accumulated distance to this point along the path.
      public List<PathLink> m_pathLinks = new List<PathLink>(MaxNodes); // A collection of other nodes we can path to from this node.
      public Node m_fromNode = null; // The node we came from along the path.
      public Door m_door = null;
      public string m_debugName = string.Empty;

      public Node()
      {

      }

      public void Clear()
      {
        m_valid = false;
        m_open = false;
        m_closed = false;
        m_position = Vector3.zero;
        m_interactionPoint1 = Vector3.zero;
        m_interactionPoint2 = Vector3.zero;
        m_pathingDistance = 0.0f;
        m_pathLinks.Clear();
        m_fromNode = null;
        m_door = null;
        m_debugName = string.Empty;
      }
    }

    private static List<Node> s_openList = new List<Node>(50);
    private static List<Node> s_closedList = new List<Node>(MaxNodes);
    private static List<Node> s_finalPath = new List<Node>(MaxNodes);
    private static List<Door> s_doorList = new List<Door>(MaxNodes);
    private static int s_goalNodeIndex = 0;

    private const int MaxNodes = 20;
    private static Node[] s_nodes;

    public PathingDoorNetwork()
    {
    }

    public void Initialize()
    {
      s_nodes = new Node[MaxNodes];
      for (int i = 0; i < s_nodes.Length; ++i)
        s_nodes[i] = new Node();
    }

    public void ConstructPathingNetwork(Mover mover, Vector3 destination)
    {
      // Clear the nodes.
      for (int i = 0, count = s_nodes.Length; i < count; ++i)
        s_nodes[i].Clear();

      // Get doors.
      CollectDoors();
      if (s_nodes.Length < s_doorList.Count + 2)
      {
        int oldLength = s_nodes.Length;
        System.Array.Resize(ref s_nodes, s_doorList.Count + 2);
        for (int i = oldLength; i < s_nodes.Length; ++i)
          s_nodes[i] = new Node();
      }

      // Create path nodes. Index 0 will be the starting location.
      Node startNode = s_nodes[0];
      startNode.m_valid = true;
      startNode.m_position = mover.transform.position;
      startNode.m_interactionPoint1 = mover.transform.position;
      startNode.m_debugName = mover.name;

      // Create nodes for doors found in the interaction list. Collect door positions.
      int nodeIndex = 1;
      for (int i = 0, count = s_doorList.Count; i < count; ++i)
      {
        Door door = s_doorList[i];
        if (!door.gameObject.activeInHierarchy)
          continue;

        Node node = s_nodes[nodeIndex];
        node.m_valid = true;
        node.m_position = door.transform.position;
        node.m_interactionPoint1 = door.GetSafePointFront();
        node.m_interactionPoint2 = door.GetSafePointBack();
        node.m_interactionObject = true;
        node.m_door = door;
        node.m_debugName = door.name;

        ++nodeIndex;
      }

      // Create a node for the goal destination.
      Node goalNode = s_nodes[nodeIndex];
      goalNode.m_valid = true;
      goalNode.m_position = destination;
      goalNode.m_interactionPoint1 = destination;
      goalNode.m_debugName = "goal";
      s_goalNodeIndex = nodeIndex;

      ++nodeIndex;

      // Connect all of the nodes with the doors between.
      for (int i = 0; i < nodeIndex; ++i)
      {
        Node node1 = s_nodes[i];

        for (int j = 0; j < nodeIndex; ++j)
        {
          Node node2 = s_nodes[j];
          if (node1 == node2) // don't connect to ourselves.
            continue;

          // Check if they can path to each other.
          if (CanPathToNode(mover, node1, node2))
          {
            PathLink link = new PathLink();
            link.m_linkedNode = node2;
            link.m_distance = (node2.m_position - node1.m_position).magnitude;
            node1.m_pathLinks.Add(link);
          }
        }
      }
    }

    public bool ConstructPath(Mover mover, List<Vector3> finalPath, out Door firstDoor)
    {
      firstDoor = null;

      s_openList.Clear();
      s_closedList.Clear();
      s_finalPath.Clear();

      Node startNode = s_nodes[0];
      s_openList.Add(startNode);
      startNode.m_open = true;

      Node goalNode = s_nodes[s_goalNodeIndex];
      Node currentNode = null;

      // Loop until we find our destination.
      while (s_openList.Count > 0)
      {
        Node prevNode = currentNode;

        // Get the node in the open list with the shortest distance to the start.
        int index = 0;
        int currentIndex = 0;
        for (int j = s_openList.Count, i = 0; i < j; ++i)
        {
          Node node = s_openList[i];
          if (currentNode == null || node.m_pathingDistance < currentNode.m_pathingDistance)
          {
            currentNode = node;
            currentIndex = index;
          }
          ++index;
        }

        if (prevNode == currentNode)
        {
          currentNode = null;
          continue;
        }

        // If the shortest path is found, construct the path from our history.
        if (currentNode == goalNode)
        {
          ConstructPath(s_finalPath, currentNode);
          for (int j = 0; j < s_finalPath.Count; ++j)
            finalPath.Add(s_finalPath[j].m_position);
          
          firstDoor = s_finalPath[1].m_door; // Index 0 is the starting location - we'll use 1 for the first door to interact with.
          if (firstDoor != null)
            return true;
          else
            return false;
        }

        // Move the current node to the closed list for being evaluated.
        s_openList.RemoveAt(currentIndex);
        s_closedList.Add(currentNode);
        currentNode.m_open = false;
        currentNode.m_closed = true;

        // Check each path adjacent to this node.
        List<PathLink> pathLinks = currentNode.m_pathLinks;
        for (int j = pathLinks.Count, i = 0; i < j; ++i)
        {
          PathLink pathLink = pathLinks[i];
          Node linkedNode = pathLink.m_linkedNode;

          // Ignore nodes we've already visited to find the shortest path.
          if (linkedNode.m_closed)
            continue;

          // Calculate the distance to the link node. If the link path is faster, update the path.
          float tempDist = currentNode.m_pathingDistance + pathLink.m_distance;
          if ((!linkedNode.m_open || tempDist < linkedNode.m_pathingDistance))
          {
            linkedNode.m_pathingDistance = tempDist;
            linkedNode.m_fromNode = currentNode;

            // If the node is not already in the open list, add it now.
            if (!linkedNode.m_open)
            {
              s_openList.Add(linkedNode);
              linkedNode.m_open = true;
            }
          }
        }
      }
      return false;
    }

    private void ConstructPath(List<Node> finalPath, Node currentNode)
    {
      finalPath.Insert(0, currentNode);
      if (currentNode == s_nodes[0])
        return;
      ConstructPath(finalPath, currentNode.m_fromNode);
    }

    private bool CanPathToNode(Mover mover, Node node1, Node node2)
    {
      NavMeshPath realPath = NavMeshUtility.PreallocatedNavMeshPath;

      // Try node1 interact point to node2 interact point.
      if (mover.NavMeshCalculatePath(node1.m_interactionPoint1, node2.m_interactionPoint1, realPath) &&
        realPath.status != NavMeshPathStatus.PathPartial)
      {
        return true;
      }

      // First try the node2 interaction point2 since the front node is normally always valid.
      if (node2.m_interactionPoint2 != Vector3.zero)
      {
        // node1 interaction point1 to node2 interaction point2
        if (mover.NavMeshCalculatePath(node1.m_interactionPoint1, node2.m_interactionPoint2, realPath) &&
          realPath.status != NavMeshPathStatus.PathPartial)
        {
          return true;
        }
      }

      if (node1.m_interactionPoint2 != Vector3.zero)
      {
        // node1 interaction point2 to node2 interaction point1
        if (mover.NavMeshCalculatePath(node1.m_interactionPoint2, node2.m_interactionPoint1, realPath) &&
          realPath.status != NavMeshPathStatus.PathPartial)
        {
          return true;
        }

        // node1 interaction point2 to node2 interaction point2
        if (node2.m_interactionPoint2 != Vector3.zero)
        {
          if (mover.NavMeshCalculatePath(node1.m_interactionPoint2, node2.m_interactionPoint2, realPath) &&
          realPath.status != NavMeshPathStatus.PathPartial)
          {
            return true;
          }
        }
      }
      return false;
    }

    private void CollectDoors()
    {
      s_doorList.Clear();
      var doorList = Door.DoorList;
      for (int i = 0, count = doorList.Count; i < count; ++i)
      {
        Door door = doorList[i];
        if (!door.gameObject.activeInHierarchy)
          continue;
        s_doorList.Add(door);
      }
    }
  }
}
