/*
 * Refines a nav-mesh route for a Mover so it keeps clear of walls and of other obstacles, then
 * searches a small graph for the cheapest way through. AdjustNavMeshPath runs first: it computes
 * the nav-mesh corners, nudges them off walls and edges, and stores them with their off-mesh link
 * info in static lists. ConstructPathingNetwork then turns those corners, sample points around
 * each obstacle and sample pairs across each off-mesh link area into vertices grouped in nodes,
 * and links those that can see each other. ConstructPath runs a shortest-distance search over that
 * graph and fills a NavigationPath. All buffers are static, so every instance shares them.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using Onyx;

namespace Game
{
    //*********************************************************************
    //PathingNetwork
    //*********************************************************************
    public class PathingNetwork
    {
        //*********************************************************************
        //Vertex
        //*********************************************************************
        public class Vertex
        {
            /// <summary>
            /// 2D projection of NavMeshPosition; distances, link costs and obstacle tests use this,
            /// while nav-mesh raycasts use NavMeshPosition.
            /// </summary>
            public Vector2 Position { get; private set; }

            /// <summary>
            /// Cost of the best route found so far from the start vertex during ConstructPath; only
            /// meaningful once IsOpen or IsClosed has been set.
            /// </summary>
            public float PathingDistance;

            /// <summary>
            /// Back-pointer along the best route; ConstructPath follows these from the end vertex
            /// back to the start to build the path.
            /// </summary>
            public Vertex FromVertex;

            public List<Link> Links { get; private set; }

            public Vector3 NavMeshPosition { get; private set; }

            public bool IsNavMeshLink { get; private set; }

            /// <summary>
            /// Extra cost added to any link whose Vertex2 is this vertex, making it less attractive
            /// without removing it.
            /// </summary>
            public float Penalty;

            /// <summary>
            /// Search state: open means queued with a tentative distance, closed means settled.
            /// Only Set clears these, so the network must be rebuilt before each search.
            /// </summary>
            public bool IsOpen;

            public bool IsClosed;

            /// <summary>
            /// Instances are pooled and reused; Set resets them in place.
            /// </summary>
            public Vertex()
            {
                Links = new List<Link>(20);
            }

            /// <summary>
            /// Rebinds a pooled vertex to a new position and clears its links and all search state,
            /// so nothing from the previous network carries into the next.
            /// </summary>
            public void Set(Vector3 navMeshPosition, bool isLink, float penalty)
            {
                NavMeshPosition = navMeshPosition;
                Position = navMeshPosition.ToVector2();
                IsNavMeshLink = isLink;
                Penalty = penalty;

                Links.Clear();
                PathingDistance = 0;
                FromVertex = null;
                IsOpen = false;
                IsClosed = false;
            }
        }

        //*********************************************************************
        //Link
        //*********************************************************************
        public class Link
        {
            public Vertex Vertex1 { get; private set; }

            public Vertex Vertex2 { get; private set; }

            public float Distance { get; private set; }

            public float DistanceSq { get; private set; }

            public Link()
            {
            }

            /// <summary>
            /// Cost is the 2D distance between the vertices plus the penalty of vertex2 only;
            /// DistanceSq is then recomputed from the penalised cost. For example, vertices 3 and 4
            /// apart on the two axes give 5, and a penalty of 2 on vertex2 makes Distance 7 and
            /// DistanceSq 49.
            /// </summary>
            public void Set(Vertex vertex1, Vertex vertex2)
            {
                Vertex1 = vertex1;
                Vertex2 = vertex2;
                DistanceSq = (vertex2.Position - vertex1.Position).sqrMagnitude;
                Distance = Mathf.Sqrt(DistanceSq);

                if (vertex2.Penalty > 0)
                {
                    Distance += vertex2.Penalty;
                    DistanceSq = Distance * Distance;
                }
            }
        }

        //*********************************************************************
        //Node
        //*********************************************************************
        private class Node
        {
            /// <summary>
            /// Marks nodes that are not route corners, that is the obstacle sample groups and
            /// off-mesh link groups.
            /// </summary>
            public const int InvalidIndex = -1;

            /// <summary>
            /// One vertex for a route corner; up to eight obstacle samples, or start/end pairs of
            /// link samples, for the other kinds.
            /// </summary>
            public List<Vertex> Vertices { get; private set; }

            /// <summary>
            /// Index of the route corner this node holds, 0 being the start; corner linking uses it
            /// so that only consecutive corners are joined.
            /// </summary>
            public int CornerIndex { get; set; }

            public Node()
            {
                Vertices = new List<Vertex>(20);
            }

            public void Clear()
            {
                Vertices.Clear();
                CornerIndex = InvalidIndex;
            }
        }

        /// <summary>
        /// Vertices waiting to be settled in ConstructPath; scanned linearly for the lowest
        /// PathingDistance.
        /// </summary>
        private static List<Vertex> s_openList = new List<Vertex>(MaxPathNodes);

        /// <summary>
        /// Result of the last search, ordered start first.
        /// </summary>
        private static List<Vertex> s_finalPath = new List<Vertex>(20);

        /// <summary>
        /// Every vertex the search has queued; used when the goal is unreachable to pick the
        /// nearest reachable vertex.
        /// </summary>
        private static List<Vertex> s_reachableVertices = new List<Vertex>(20);

        const int MaxObstaclePositions = 8;
        private const int MaxPathNodes = 100;
        /// <summary>
        /// Initial pool sizes; GetNode, GetVertex and GetLink grow the pools when an index goes
        /// past them.
        /// </summary>
        private const int MaxVertices = 800;
        private const int MaxLinks = 1600;

        /// <summary>
        /// Largest extra cost given to a sample point lying directly ahead of a moving obstacle.
        /// </summary>
        private const float MovingPenalty = 2f;
        private const float MovingRightPenalty = 1f;

        /// <summary>
        /// Pools reused on every build; the first entries of s_nodes and s_vertices are the route
        /// corners, with obstacle and link entries after them.
        /// </summary>
        private static Node[] s_nodes;
        private static Vertex[] s_vertices;
        private static Link[] s_links;

        /// <summary>
        /// Number of nodes in use and the index of the node holding the final corner; both are set
        /// by ConstructPathingNetwork and read by ConstructPath.
        /// </summary>
        private static int s_nodeCount = 0;
        private static int s_goalNodeIndex = -1;

        /// <summary>
        /// Raw corners from the nav-mesh query; GetCornersNonAlloc fills at most its 50 entries.
        /// </summary>
        private static Vector3[] s_route = new Vector3[50];
        /// <summary>
        /// Corners after adjustment, one per used entry of s_route and in the same order.
        /// </summary>
        private static List<Vector3> s_adjustedRoute = new List<Vector3>(20);

        /// <summary>
        /// For each corner, the off-mesh link taken to the next corner, or null; the last entry is
        /// always null.
        /// </summary>
        private static List<NavMeshInfo.OffMeshLinkInfo> s_adjustedRouteLink = new List<NavMeshInfo.OffMeshLinkInfo>(20);

        /// <summary>
        /// Scratch buffer for the eight sample points around one obstacle.
        /// </summary>
        private static Vector2[] s_obstaclePositions = new Vector2[MaxObstaclePositions];
        /// <summary>
        /// Copy of the obstacles minus the one covering the goal; used for links that touch the
        /// goal node.
        /// </summary>
        private static List<PathFindingManager.Obstacle> s_finalObstacles = new List<PathFindingManager.Obstacle>(20);

        public PathingNetwork()
        {
        }

        /// <summary>
        /// Allocates the pools at their initial sizes and fills every slot; must run before any
        /// other method. Calling it again replaces the pools shared by all instances.
        /// </summary>
        public void Initialize()
        {
            s_nodes = new Node[MaxPathNodes];
            s_vertices = new Vertex[MaxVertices];
            s_links = new Link[MaxLinks];

            for (int i = 0; i < s_nodes.Length; i++)
            {
                s_nodes[i] = new Node();
            }

            for (int i = 0; i < s_vertices.Length; i++)
            {
                s_vertices[i] = new Vertex();
            }

            for (int i = 0; i < s_links.Length; i++)
            {
                s_links[i] = new Link();
            }
        }
        
        public void DrawDebug()
        {
        }

        /// <summary>
        /// Builds the search graph from the route stored by AdjustNavMeshPath, which must run first
        /// since the route lists are read here. Node and vertex indices 0 to routeCount-1 are the
        /// corners in order; obstacle nodes and then off-mesh link nodes follow, each holding
        /// freshly set vertices. Links are drawn from the shared pool starting at 0 on every call.
        /// </summary>
        public void ConstructPathingNetwork(Mover pather, List<PathFindingManager.Obstacle> obstacles)
        {
            // The start vertex is placed at the mover itself rather than at the adjusted first
            // corner; its link flag comes from the first route segment.
            s_vertices[0].Set(pather.transform.position, s_adjustedRouteLink[0] != null, 0f);
            s_nodes[0].Clear();
            s_nodes[0].Vertices.Add(s_vertices[0]);
            s_nodes[0].CornerIndex = 0;
            s_nodeCount = 1;

            int routeCount = s_adjustedRoute.Count;
            int i;
            for (i = 1; i < routeCount; i++)
            {
                s_vertices[i].Set(s_adjustedRoute[i], s_adjustedRouteLink[i] != null, 0f);
                
                s_nodes[i].Clear();
                s_nodes[i].Vertices.Add(s_vertices[i]);
                s_nodes[i].CornerIndex = i;

                s_nodeCount++;
            }
            // The last corner is the goal node; with three corners, nodes 0, 1 and 2 are start,
            // middle corner and goal.
            s_goalNodeIndex = routeCount - 1;

            Vector2 startPosition = s_vertices[0].Position;
            Vector2 goalPosition = s_vertices[s_nodeCount - 1].Position;
            // Overall heading from start to goal, used below to detect obstacles moving head-on
            // against the pather.
            Vector2 moveDir = (goalPosition - startPosition);
            moveDir.Normalize();


            // Sample vertices are stored after the corner vertices.
            int vertexIndex = s_nodeCount;
            NavMeshHit hit;

            //Add sample points for obstacles
            int linkIndex = 0;

            int obstacleCount = obstacles.Count;
            for (int obstacleIndex = 0; obstacleIndex < obstacleCount; obstacleIndex++)
            {
                PathFindingManager.Obstacle obstacle = obstacles[obstacleIndex];

                Node obstacleNode;
                obstacleNode = GetNode(s_nodeCount);
                s_nodeCount++;
                obstacleNode.Clear();

                // Samples sit 0.05 beyond the radius. The eight points lie two on each side of a
                // square of half-width avoidDistance centred on the obstacle, each 0.4142 of the
                // half-width from that side's midpoint, so they form a ring around it.
                float avoidDistance = obstacle.Radius + 0.05f;
                float avoidDisagonDistance = avoidDistance * 0.4142135f;

                s_obstaclePositions[0] = obstacle.Position + new Vector2(-avoidDistance, -avoidDisagonDistance);
                s_obstaclePositions[1] = obstacle.Position + new Vector2(-avoidDistance, avoidDisagonDistance);
                s_obstaclePositions[2] = obstacle.Position + new Vector2(-avoidDisagonDistance, -avoidDistance);
                s_obstaclePositions[3] = obstacle.Position + new Vector2(-avoidDisagonDistance, avoidDistance);
                s_obstaclePositions[4] = obstacle.Position + new Vector2(avoidDisagonDistance, -avoidDistance);
                s_obstaclePositions[5] = obstacle.Position + new Vector2(avoidDisagonDistance, avoidDistance);
                s_obstaclePositions[6] = obstacle.Position + new Vector2(avoidDistance, -avoidDisagonDistance);
                s_obstaclePositions[7] = obstacle.Position + new Vector2(avoidDistance, avoidDisagonDistance);

                // Samples of the same obstacle are linked only when their squared spacing is at
                // most RadiusSq plus 0.001. With Radius 1 and RadiusSq 1: avoidDistance is 1.05,
                // ring neighbours are about 0.87 apart (0.76 squared, linked), while points two
                // steps round are about 1.61 apart (2.58 squared, not linked).
                float linkRadiusSq = obstacle.RadiusSq + 0.001f;
                int oi;
                for (oi = 0; oi < s_obstaclePositions.Length; oi++)
                {
                    UnityEngine.Vector2 moverOffset = s_obstaclePositions[oi];

                    float penalty = 0f;
                    // Samples on the side a moving obstacle is heading toward cost more: a point
                    // directly ahead gives a dot of 1 and a penalty of 2, while points sideways or
                    // behind add nothing here.
                    if (obstacle.Mover.IsMoving)
                    {
                        UnityEngine.Vector2 dirToPosition = moverOffset - obstacle.Position;
                        dirToPosition.Normalize();
                        float dot = UnityEngine.Vector2.Dot(obstacle.Mover.MovementDirection, dirToPosition);
                        if (dot > 0f)
                        {
                            penalty += dot * MovingPenalty;
                        }

                        // If the obstacle moves within 20 degrees of straight against the pather's
                        // heading, samples on its trailing half (dot at most 0) get a further
                        // penalty of 1.
                        if (UnityEngine.Vector2.Angle(moveDir, obstacle.Mover.MovementDirection) > 160f &&
                            UnityEngine.Vector2.Dot(dirToPosition, obstacle.Mover.MovementDirection) <= 0f)
                        {
                            penalty += 1f;
                        }
                    }

                    // Samples inside any obstacle, including neighbouring ones, are dropped, as
                    // are samples that cannot be placed on the nav mesh, so an obstacle node can
                    // end up with fewer than eight vertices or none.
                    if (!PositionOverlapsObstacle(moverOffset, pather, obstacles))
                    {
                        Vector3 adjustmentPositionFrom = moverOffset.ToVector3();
                        // Height is taken from the pather before projecting onto the nav mesh.
                        adjustmentPositionFrom.y = pather.transform.position.y;

                        Vector3 navMeshPosition;
                        if (NavMeshUtility.GetPositionOnNavMesh(adjustmentPositionFrom, pather, out navMeshPosition))
                        {
                            Vertex vertex;
                            vertex = GetVertex(vertexIndex);
                            vertex.Set(navMeshPosition, false, penalty);
                            obstacleNode.Vertices.Add(vertex);
                            vertexIndex++;
                        }
                    }
                }


                
                //Add links for sample points
                List<Vertex> vertices = obstacleNode.Vertices;
                int linkableVertexCount = vertices.Count;
                int vertexIndex2, vertexIndex3;
                // Each pair is tested once, since vertexIndex3 starts after vertexIndex2; links
                // are stored on both ends so the search can walk them either way.
                for (vertexIndex2 = 0; vertexIndex2 < linkableVertexCount; vertexIndex2++)
                {
                    for (vertexIndex3 = (vertexIndex2 + 1); vertexIndex3 < linkableVertexCount; vertexIndex3++)
                    {
                        float distanceSq = (vertices[vertexIndex2].Position - vertices[vertexIndex3].Position).sqrMagnitude;
                        if (distanceSq <= linkRadiusSq)
                        {
                            Link link = GetLink(linkIndex);
                            link.Set(vertices[vertexIndex2], vertices[vertexIndex3]);
                            vertices[vertexIndex2].Links.Add(link);
                            vertices[vertexIndex3].Links.Add(link);
                            linkIndex++;
                        }
                    }
                }
            }



            //add level links and link vertex samples
            for (int rcI = 0; rcI < s_adjustedRoute.Count; rcI++)
            {
                // Only corners whose outgoing segment is an off-mesh link with area info get a
                // link node: vertex pairs spanning the link area's width, each pair joined by one
                // link, so the search can cross at several points along it.
                if (s_adjustedRouteLink[rcI] == null)
                {
                    continue;
                }

                NavMeshInfo.OffMeshAreaInfo linkAreaInfo = NavMeshInfo.GetOffMeshAreaInfo(s_adjustedRouteLink[rcI].AreaIndex);
                if(linkAreaInfo == null)
                {
                    continue;
                }

                // A bidirectional link is walked from whichever end is nearer the corner in 2D; if
                // End is nearer, the start and end sides are swapped.
                int linkDirection = 1;
                if (s_adjustedRouteLink[rcI].BiDirectional)
                {
                    float distStartSq = Onyx.Math.Distance2DSquared(s_adjustedRoute[rcI], s_adjustedRouteLink[rcI].Start);
                    float distEndSq = Onyx.Math.Distance2DSquared(s_adjustedRoute[rcI], s_adjustedRouteLink[rcI].End);
                    if (distEndSq < distStartSq)
                    {
                        linkDirection = -1;
                    }
                }

                Vector3 areaInfoStartLeft;
                Vector3 areaInfoStartRight;
                Vector3 areaInfoEndLeft;
                Vector3 areaInfoEndRight;
                if (linkDirection == 1)
                {
                    areaInfoStartLeft = linkAreaInfo.StartSideLeft;
                    areaInfoStartRight = linkAreaInfo.StartSideRight;
                    areaInfoEndLeft = linkAreaInfo.EndSideLeft;
                    areaInfoEndRight = linkAreaInfo.EndSideRight;
                }
                else
                {
                    areaInfoStartLeft = linkAreaInfo.EndSideLeft;
                    areaInfoStartRight = linkAreaInfo.EndSideRight;
                    areaInfoEndLeft = linkAreaInfo.StartSideLeft;
                    areaInfoEndRight = linkAreaInfo.StartSideRight;
                }

                float sideLength = Onyx.Math.Distance2D(areaInfoStartRight, areaInfoStartLeft);
                // Samples are about 0.5 apart across the start side. A 1.2-wide side gives 3
                // samples at fractions 0, 0.5 and 1; a 0.3-wide side gives 1 sample at fraction 0,
                // the left edge, because the divisor is clamped to 1.
                int segmentCount = Mathf.CeilToInt(sideLength / 0.5f);

                Node linkNode = GetNode(s_nodeCount);
                linkNode.Clear();
                s_nodeCount++;

                for (int sI = 0; sI < segmentCount; sI++)
                {
                    Vector3 subLinkStart = areaInfoStartLeft + (areaInfoStartRight - areaInfoStartLeft) * (sI / (float)Mathf.Max(segmentCount - 1, 1));
                    Vector3 subLinkEnd = areaInfoEndLeft + (areaInfoEndRight - areaInfoEndLeft) * (sI / (float)Mathf.Max(segmentCount - 1, 1));

                    // The start-side vertex is flagged as a link vertex and its matching end-side
                    // vertex is not.
                    Vertex v1 = GetVertex(vertexIndex);
                    v1.Set(subLinkStart, true, 0f);
                    vertexIndex++;

                    Vertex v2 = GetVertex(vertexIndex);
                    v2.Set(subLinkEnd, false, 0f);
                    vertexIndex++;

                    linkNode.Vertices.Add(v1);
                    linkNode.Vertices.Add(v2);

                    Link link = GetLink(linkIndex);
                    link.Set(v1, v2);
                    v1.Links.Add(link);
                    v2.Links.Add(link);
                    linkIndex++;
                }
            }

            //Add links for goal and start
            for (int ni = 0; ni < s_nodeCount; ni++)
            {
                // Every node is linked to every later node. Corner nodes past the start link only
                // to the next corner; other pairs try every vertex combination and keep those with
                // a clear nav-mesh line and no obstacle in the way. Links that end at the goal
                // node test against the reduced obstacle list.
                Node n = s_nodes[ni];
                List<Vertex> v1List = n.Vertices;

                List<PathFindingManager.Obstacle> nodeObstacles = obstacles;
                // On the first pass only, build s_finalObstacles: all obstacles except the nearest
                // one whose ObstacleRadius contains the goal, so an obstacle standing on the goal
                // does not block the links into it.
                if (ni == 0)
                {
                    s_finalObstacles.Clear();
                    s_finalObstacles.AddRange(obstacles);
                    nodeObstacles = s_finalObstacles;

                    PathFindingManager.Obstacle overObstacle = null;
                    float closestObstacleDistSq = float.MaxValue;
                    for (int foi = 0; foi < nodeObstacles.Count; foi++)
                    {
                        PathFindingManager.Obstacle fo = nodeObstacles[foi];
                        Vector2 offset = goalPosition - fo.Position;

                        float distSq = offset.sqrMagnitude;
                        if (distSq <= (fo.ObstacleRadius * fo.ObstacleRadius) &&
                            distSq < closestObstacleDistSq)
                        {
                            overObstacle = fo;
                            closestObstacleDistSq = distSq;
                        }
                    }

                    if (overObstacle != null)
                    {
                        nodeObstacles.Remove(overObstacle);
                    }
                }
                // Links from the goal node use the reduced list; links from every other node use
                // the full list.
                nodeObstacles = ni == s_goalNodeIndex ? s_finalObstacles : obstacles;

                for (int fi = (ni + 1); fi < s_nodeCount; fi++)
                {
                    Node on = s_nodes[fi];
                    List<Vertex> v2List = on.Vertices;

                    // When both nodes are route corners past the start, non-consecutive corners
                    // are never linked. Consecutive corners whose segment is an off-mesh link get
                    // one link with no raycast or obstacle check.
                    if (n.CornerIndex != Node.InvalidIndex && on.CornerIndex != Node.InvalidIndex &&
                        n.CornerIndex != 0 && on.CornerIndex != 0)
                    {
                        if (n.CornerIndex != (on.CornerIndex - 1))
                        {
                            continue;
                        }
                        else
                        {
                            if (v1List[0].IsNavMeshLink)
                            {
                                Link linkPull = GetLink(linkIndex);
                                linkPull.Set(v1List[0], v2List[0]);
                                v1List[0].Links.Add(linkPull);
                                v2List[0].Links.Add(linkPull);
                                linkIndex++;
                                continue;
                            }
                        }
                    }

                    for (int v1i = 0; v1i < v1List.Count; v1i++)
                    {
                        for (int v2i = 0; v2i < v2List.Count; v2i++)
                        {
                            //see if there is a direct route
                            if (NavMeshUtility.Raycast(v1List[v1i].NavMeshPosition, v2List[v2i].NavMeshPosition, out hit, pather))
                            {
                                // A true raycast result is treated as blocked, so this pair gets
                                // no link.
                                continue;
                            }

                            //see if we're crossing an obstacle
                            if (IntersectsObstacle(v1List[v1i].Position, v2List[v2i].Position, fi == s_goalNodeIndex ? s_finalObstacles : nodeObstacles))
                            {
                                continue;
                            }

                            //Add Link
                            Link link = GetLink(linkIndex);
                            link.Set(v1List[v1i], v2List[v2i]);
                            v1List[v1i].Links.Add(link);
                            v2List[v2i].Links.Add(link);
                            linkIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uniform-cost search from the start vertex (node 0) using link Distance as the cost, with
        /// no heuristic. Must follow ConstructPathingNetwork, since search flags are only cleared
        /// there. Returns true in every case: when the goal cannot be reached it builds a partial
        /// path toward the nearest reachable vertex instead.
        /// </summary>
        public bool ConstructPath(Mover pather, NavigationPath navigationPath)
        {
            s_openList.Clear();
            s_finalPath.Clear();
            s_reachableVertices.Clear();
            Vertex startVertex = s_nodes[0].Vertices[0];
            s_openList.Add(startVertex);
            s_reachableVertices.Add(startVertex);
            startVertex.IsOpen = true;

            Vertex goalVertex = s_nodes[s_goalNodeIndex].Vertices[0];
            Vertex currentVertex = null;
            while (s_openList.Count > 0)
            {
                // The scan starts from the vertex chosen last round, which is now closed, so it
                // only picks an open vertex cheaper than that one. If none is cheaper,
                // currentVertex is cleared and the loop repeats to take the true open minimum. On
                // ties the first candidate found wins.
                Vertex oldVertex = currentVertex;

                //find vertex with best score
                int currentVertexIndex = 0;
                int removalIndex = 0;
                int openNodeCount = s_openList.Count;
                for (int i = 0; i < openNodeCount; i++)
                {
                    Vertex v = s_openList[i];
                    if (currentVertex == null ||
                        v.PathingDistance < currentVertex.PathingDistance)
                    {
                        currentVertex = v;
                        removalIndex = currentVertexIndex;
                    }
                    currentVertexIndex++;
                }

                if (oldVertex == currentVertex)
                {
                    currentVertex = null;
                    continue;
                }
                else if (currentVertex == goalVertex)
                {
                    //Construct Path
                    ConstructPath(s_finalPath, currentVertex);

                    // The goal was reached; if the nav-mesh path was partial, the result is still
                    // reported as partial, ending at the last path vertex.
                    if (navigationPath.Status == NavMeshPathStatus.PathPartial)
                    {
                        navigationPath.InitializeNavigationPathPartial(s_finalPath, s_finalPath[s_finalPath.Count - 1]);
                    }
                    else
                    {
                        navigationPath.InitializeNavigationPathComplete(s_finalPath);
                    }

                    return true;
                }

                //remove from open list
                s_openList.RemoveAt(removalIndex);
                // Once closed, a vertex is never updated again.
                currentVertex.IsOpen = false;
                currentVertex.IsClosed = true;

                //Add Links to open list

                List<Link> links = currentVertex.Links;
                int linkCount = links.Count;
                for (int l = 0; l < linkCount; l++)
                {
                    Link link = links[l];
                    //find matching vertex
                    Vertex connectionVertex = link.Vertex2;
                    // Links are stored on both vertices, so take whichever end is not the current
                    // vertex.
                    if (link.Vertex2 == currentVertex)
                    {
                        connectionVertex = link.Vertex1;
                    }

                    if (connectionVertex.IsClosed)
                    {
                        continue;
                    }

                    float distance = currentVertex.PathingDistance + link.Distance;
                    // A vertex not yet queued takes the new distance unconditionally; a queued one
                    // takes it only if it is shorter. Example: current at 3 with a link of 2 gives
                    // 5, which replaces a queued distance of 6 but not one of 4.
                    if (!connectionVertex.IsOpen || distance < connectionVertex.PathingDistance)
                    {
                        connectionVertex.FromVertex = currentVertex;
                        connectionVertex.PathingDistance = distance;

                        if (!connectionVertex.IsOpen)
                        {
                            s_openList.Add(connectionVertex);
                            s_reachableVertices.Add(connectionVertex);
                            connectionVertex.IsOpen = true;
                        }
                    }
                }
            }



            //Obstacles blocking the goal can cause imperfect paths
            Vertex closestVertex = goalVertex;
            // The goal is unreachable. Aim instead at the highest-index route corner before the
            // goal that the search never queued, falling back to the goal if every such corner was
            // reached.
            int i1;
            for (i1 = 0; i1 < s_goalNodeIndex; i1++)
            {
                //not a cornering vertex
                if (s_nodes[i1].CornerIndex < 0 || s_nodes[i1].Vertices.Count != 1)
                {
                    continue;
                }

                Vertex vCheck = s_nodes[i1].Vertices[0];

                //pursue corner vertex
                if (!vCheck.IsOpen && !vCheck.IsClosed)
                {
                    closestVertex = vCheck;
                }
            }
            

            // Pick the queued vertex nearest in 2D to that aim point, build the path to it, and
            // report a partial path with the aim point as its target.
            Vertex chosenVertex = null;
            float closestDistSq = float.MaxValue;
            int rvCount = s_reachableVertices.Count;
            for (int vi = 0; vi < rvCount; vi++)
            {
                Vertex v = s_reachableVertices[vi];
                float distSq = (v.Position - closestVertex.Position).sqrMagnitude;
                if (distSq < closestDistSq)
                {
                    chosenVertex = v;
                    closestDistSq = distSq;
                }
            }

            //Construct Path
            ConstructPath(s_finalPath, chosenVertex);

            navigationPath.InitializeNavigationPathPartial(s_finalPath, closestVertex);

            return true;
        }

        /// <summary>
        /// Returns the pooled entry at index, first growing the pool to double its length, or to
        /// index + 1 if that is larger, and filling the new slots. For example, a pool of 100 asked
        /// for index 100 grows to 200. GetVertex and GetLink follow the same rule.
        /// </summary>
        private static Node GetNode(int index)
        {
            if (index >= s_nodes.Length)
            {
                int oldLength = s_nodes.Length;
                System.Array.Resize(ref s_nodes, System.Math.Max(oldLength * 2, index + 1));
                for (int i = oldLength; i < s_nodes.Length; i++)
                {
                    s_nodes[i] = new Node();
                }
            }
            return s_nodes[index];
        }

        private static Vertex GetVertex(int index)
        {
            if (index >= s_vertices.Length)
            {
                int oldLength = s_vertices.Length;
                System.Array.Resize(ref s_vertices, System.Math.Max(oldLength * 2, index + 1));
                for (int i = oldLength; i < s_vertices.Length; i++)
                {
                    s_vertices[i] = new Vertex();
                }
            }
            return s_vertices[index];
        }

        private static Link GetLink(int index)
        {
            if (index >= s_links.Length)
            {
                int oldLength = s_links.Length;
                System.Array.Resize(ref s_links, System.Math.Max(oldLength * 2, index + 1));
                for (int i = oldLength; i < s_links.Length; i++)
                {
                    s_links[i] = new Link();
                }
            }
            return s_links[index];
        }

        /// <summary>
        /// Prepends vertices while following FromVertex back to the start vertex, so finalPath runs
        /// start to end; recursion depth equals the number of vertices in the path.
        /// </summary>
        private void ConstructPath(List<Vertex> finalPath, Vertex currentVertex)
        {
            finalPath.Insert(0, currentVertex);
            if (currentVertex == s_nodes[0].Vertices[0])
            {
                return;
            }

            ConstructPath(finalPath, currentVertex.FromVertex);
        }

        /// <summary>
        /// True if position lies strictly inside the RadiusSq circle of any obstacle.
        /// </summary>
        private bool PositionOverlapsObstacle(Vector2 position, Mover pather, List<PathFindingManager.Obstacle> obstacles)
        {
            int obstacleCount = obstacles.Count;
            for (int oi = 0; oi < obstacleCount; oi++)
            {
                PathFindingManager.Obstacle o = obstacles[oi];

                UnityEngine.Vector2 offset = o.Position - position;
                if (offset.sqrMagnitude < o.RadiusSq)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if the 2D segment passes within an obstacle's circle. Obstacles farther than the
        /// segment length plus ObstacleRadius from the start (if ahead) or from the goal (if
        /// behind) are skipped early. Otherwise the nearest segment point is found by clamping the
        /// projection t to between 0 and the distance. Example: start (0,0), goal (4,0), obstacle
        /// at (2,0.5) with RadiusSq 1: t is 2, the nearest point is (2,0), and the squared distance
        /// 0.25 is below 0.999, so it intersects.
        /// </summary>
        private bool IntersectsObstacle(Vector2 start, Vector2 goal, List<PathFindingManager.Obstacle> obstacles)
        {
            Vector2 direction = goal - start;
            float distance = direction.magnitude;
            direction /= distance;
            foreach (PathFindingManager.Obstacle obstacle in obstacles)
            {
                Vector2 relativeObstaclePosition = obstacle.Position - start;

                float t = Vector2.Dot(direction, relativeObstaclePosition);
                float potentialCollisionRadius = distance + obstacle.ObstacleRadius;
                potentialCollisionRadius *= potentialCollisionRadius;
                if (t > 0)
                {
                    if (relativeObstaclePosition.sqrMagnitude >= potentialCollisionRadius)
                    {
                        continue;
                    }
                }
                else
                {
                    Vector2 relativeObstacleGoalPosition = obstacle.Position - goal;
                    if (relativeObstacleGoalPosition.sqrMagnitude >= potentialCollisionRadius)
                    {
                        continue;
                    }
                }
                
                Vector2 closestPosition = start + direction * Mathf.Clamp(t, 0f, distance);

                float closestDistToObstacle = (obstacle.Position - closestPosition).sqrMagnitude;
                // The 0.001 margin means a segment that only grazes the circle's edge does not
                // count as crossing it.
                if (closestDistToObstacle <= obstacle.RadiusSq - 0.001f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the pather for a nav-mesh path to goal and stores its corners, nudged away from
        /// walls, in s_adjustedRoute with matching off-mesh link info in s_adjustedRouteLink for
        /// ConstructPathingNetwork. Returns false without touching navigationPath if no path is
        /// found, and false with the unadjusted corners if adjustment leaves a blocked segment;
        /// otherwise it gives navigationPath the adjusted corners and returns true.
        /// </summary>
        public bool AdjustNavMeshPath(Mover pather, Vector3 goal, NavigationPath navigationPath)
        {
            NavMeshPath calculatedPath = NavMeshUtility.PreallocatedNavMeshPath;
            if (!pather.NavMeshCalculatePath(pather.transform.position, goal, calculatedPath) ||
                calculatedPath.status == NavMeshPathStatus.PathInvalid)
            {
                return false;
            }

            int routeCount = calculatedPath.GetCornersNonAlloc(s_route);

            s_adjustedRoute.Clear();
            s_adjustedRouteLink.Clear();
            for (int ci = 0; ci < routeCount; ci++)
            {
                // Placeholder; interior corners are filled next and the two ends below.
                s_adjustedRoute.Add(Vector3.zero);

                NavMeshInfo.OffMeshLinkInfo linkInfo = null;
                if (ci < (routeCount - 1))
                {
                    linkInfo = NavMeshInfo.TryGetOffMeshLinkInfo(s_route[ci], s_route[ci + 1]);
                }

                s_adjustedRouteLink.Add(linkInfo);
            }

            for (int i = 1; i < (routeCount - 1); i++)
            {
                // Interior corners move 0.03 outward from their bend.
                s_adjustedRoute[i] = AdjustMidpoint(s_route, i, 0.03f);
            }

            //adjust the start and end positions
            Vector3 s, e;
            // An end counts as on the edge when it is within 0.03 of a nav-mesh edge; s and e are
            // then those points pushed 0.03 off the edge along its normal.
            bool onEdgeStart = IsPositionOnEdgeOfNavMesh(s_route[0], pather, 0.03f, out s);
            bool onEdgeEnd = IsPositionOnEdgeOfNavMesh(s_route[routeCount-1], pather, 0.03f, out e);
            
            if (!onEdgeStart)
            {
                s_adjustedRoute[0] = s_route[0];
            }
            if (!onEdgeEnd)
            {
                s_adjustedRoute[routeCount - 1] = s_route[routeCount - 1];
            }

            if (onEdgeStart || onEdgeEnd)
            {
                // With at least one interior corner, an end on the edge takes its pushed position
                // if the nearest interior corner can see it. Otherwise that corner is pushed 0.08
                // instead, and the end tries a point 0.08 from its original position toward the
                // corner, then that point shifted 0.03 to either side, then its original position.
                if (routeCount > 2)
                {
                    for (int rcI = 0; rcI < routeCount; rcI++)
                    {
                        if ((rcI == 0 && onEdgeStart) ||
                            (rcI == (routeCount - 1) && onEdgeEnd))
                        {
                            Vector3 startEndAdjustment = rcI == 0 ? s : e;
                            int towardsStartEndIndex = rcI == 0 ? rcI + 1 : rcI - 1;
                            Vector3 towardsStartEnd = s_adjustedRoute[towardsStartEndIndex];

                            NavMeshHit edgePositionHit;
                            if (NavMeshUtility.Raycast(towardsStartEnd, startEndAdjustment, out edgePositionHit, pather))
                            {
                                //If we didn't get a safe route, move the midpoint even farther from the wall, which hopefully will get us a safe route
                                towardsStartEnd = AdjustMidpoint(s_route, towardsStartEndIndex, 0.08f);
                                s_adjustedRoute[towardsStartEndIndex] = towardsStartEnd;

                                Vector2 currentStartEndPosition = Onyx.Math.ToVector2(s_route[rcI]);
                                Vector2 tsePos = Onyx.Math.ToVector2(towardsStartEnd);
                                Vector2 dirToTse = (tsePos - currentStartEndPosition).normalized;
                                Vector3 startEndOffset = s_route[rcI] + Onyx.Math.ToVector3(dirToTse) * 0.08f;
                                // Perpendicular to dirToTse in the 2D plane, used for the sideways
                                // candidates.
                                Vector2 startEndOffsetNormal = new Vector2(dirToTse.y, -dirToTse.x);
                                Vector3 startEndOffsetRightPosition = startEndOffset + Onyx.Math.ToVector3(startEndOffsetNormal) * 0.03f;
                                Vector3 startEndOffsetLeftPosition = startEndOffset - Onyx.Math.ToVector3(startEndOffsetNormal) * 0.03f;


                                if (!NavMeshUtility.Raycast(towardsStartEnd, startEndOffset, out edgePositionHit, pather))
                                {
                                    startEndAdjustment = startEndOffset;
                                }
                                //simple offset from original position
                                else if (!NavMeshUtility.Raycast(towardsStartEnd, startEndOffsetRightPosition, out edgePositionHit, pather))
                                {
                                    startEndAdjustment = startEndOffsetRightPosition;
                                }
                                else if (!NavMeshUtility.Raycast(towardsStartEnd, startEndOffsetLeftPosition, out edgePositionHit, pather))
                                {
                                    startEndAdjustment = startEndOffsetLeftPosition;
                                }
                                else
                                {
                                    startEndAdjustment = s_route[rcI];
                                }
                            }

                            s_adjustedRoute[rcI] = startEndAdjustment;
                        }
                    }
                }
                //So close to the corners, away from the wall will cause no route, 
                //instead we raycast the entire length of the route and move it up to the corners if needed
                else if (onEdgeStart && onEdgeEnd)
                {
                    // Both ends are on the edge with no corner between them: keep both pushed
                    // positions if they see each other, otherwise place each 0.08 inward along the
                    // straight line from the first route point to the last.
                    NavMeshHit edgePositionHit;
                    if (NavMeshUtility.Raycast(s, e, out edgePositionHit, pather))
                    {
                        Vector3 end = s_route[0];
                        Vector3 start = s_route[routeCount - 1];
                        Vector3 dirStart = (Onyx.Math.ToVector2(start) - Onyx.Math.ToVector2(end)).normalized;
                        s = end + Onyx.Math.ToVector3(dirStart) * 0.08f;
                        e = start - Onyx.Math.ToVector3(dirStart) * 0.08f;
                    }

                    s_adjustedRoute[0] = s;
                    s_adjustedRoute[routeCount - 1] = e;
                }
                //to close to the edge of the navmesh, we gotta move the next point farther away
                else
                {
                    // Only one end is on the edge and there is no interior corner, so the other
                    // end is index 1 or 0. If the pushed position cannot see that other end, it is
                    // placed 0.08 from its original position toward it instead.
                    int startEndIndex = onEdgeStart ? 0 : 1;
                    int towardsStartEndIndex = !onEdgeStart ? 0 : 1;
                    Vector3 startEndAdjustment = !onEdgeStart ? e : s;
                    Vector3 towardsStartEnd = s_route[towardsStartEndIndex];

                    NavMeshHit edgePositionHit;
                    if (NavMeshUtility.Raycast(towardsStartEnd, startEndAdjustment, out edgePositionHit, pather))
                    {
                        Vector2 currentStartEndPosition = Onyx.Math.ToVector2(s_route[startEndIndex]);
                        Vector2 tsePos = Onyx.Math.ToVector2(towardsStartEnd);
                        Vector2 dirToTse = (tsePos - currentStartEndPosition).normalized;
                        startEndAdjustment = s_route[startEndIndex] + Onyx.Math.ToVector3(dirToTse) * 0.08f;
                    }

                    s_adjustedRoute[startEndIndex] = startEndAdjustment;
                }
            }


            // Final check of each ordinary segment; off-mesh link segments are skipped. A blocked
            // segment has both endpoints snapped onto the nav mesh, and then the previous segment
            // and this one are raycast again.
            int adjustedRouteCount = s_adjustedRoute.Count;
            for (int i = 0; i < (adjustedRouteCount - 1); i++)
            {
                if (s_adjustedRouteLink[i] != null)
                {
                    continue;
                }

                NavMeshHit hit;
                if (NavMeshUtility.Raycast(s_adjustedRoute[i], s_adjustedRoute[i + 1], out hit, pather))
                {
                    bool adjustmentSucceeded = true;

                    Vector3 position = Vector3.zero;
                    if (NavMeshUtility.GetPositionOnNavMesh(s_adjustedRoute[i], pather, out position))
                    {
                        s_adjustedRoute[i] = position;

                        if (i > 0)
                        {
                            if (NavMeshUtility.Raycast(s_adjustedRoute[i - 1], s_adjustedRoute[i], out hit, pather))
                            {
                                adjustmentSucceeded = false;
                            }
                        }
                    }

                    if (NavMeshUtility.GetPositionOnNavMesh(s_adjustedRoute[i + 1], pather, out position))
                    {
                        s_adjustedRoute[i + 1] = position;
                    }

                    if (NavMeshUtility.Raycast(s_adjustedRoute[i], s_adjustedRoute[i + 1], out hit, pather))
                    {
                        adjustmentSucceeded = false;
                    }

                    // Any segment still blocked makes the whole adjustment fail: the raw corners
                    // go to navigationPath and false is returned.
                    if (!adjustmentSucceeded)
                    {
                        navigationPath.InitializeNavMeshPath(s_route, s_adjustedRouteLink, calculatedPath.status);
                        return false;
                    }
                }
            }

            navigationPath.InitializeNavMeshPath(s_adjustedRoute, s_adjustedRouteLink, calculatedPath.status);

            return true;
        }

        /// <summary>
        /// Moves corner i away from the inside of its turn: toMid bisects the directions to the
        /// neighbouring corners and points into the bend, and the corner moves the opposite way.
        /// Example in 2D: neighbours at (-1,0) and (0,1) around (0,0) give toMid (-0.707,0.707), so
        /// with 0.03 the corner moves to about (0.021,-0.021). Needs a corner on each side of i.
        /// </summary>
        private Vector3 AdjustMidpoint(Vector3[] route, int i, float adjustmentDistance)
        {
            Vector2 startPos = route[i - 1].ToVector2();
            Vector2 midPos = route[i].ToVector2();
            Vector2 endPos = route[i + 1].ToVector2();

            Vector2 toStart = (startPos - midPos).normalized;
            Vector2 toEnd = (endPos - midPos).normalized;

            Vector2 toMid = (toStart + toEnd).normalized;

            return route[i] - toMid.ToVector3() * adjustmentDistance;
        }


        /// <summary>
        /// Finds the nav-mesh edge nearest position. If it is closer than adjustmentDistance in 2D,
        /// returns true with adjustedPosition at the edge point plus the normal times
        /// adjustmentDistance. Otherwise returns false, with adjustedPosition at the edge point if
        /// one was found or at position if not; callers ignore it in that case.
        /// </summary>
        private bool IsPositionOnEdgeOfNavMesh(Vector3 position, Mover pather, float adjustmentDistance, out Vector3 adjustedPosition)
        {
            bool onEdge = false;
            adjustedPosition = position;
            
            NavMeshHit edgeHit;
            if (NavMeshUtility.FindClosestEdge(position, out edgeHit, pather))
            {
                if (Onyx.Math.Subtract2D(edgeHit.position, position).magnitude < adjustmentDistance)
                {
                    onEdge = true;
                    adjustedPosition = edgeHit.position + edgeHit.normal * adjustmentDistance;
                }
                else
                {
                    adjustedPosition = edgeHit.position;
                }
            }

            return onEdge;
        }
    }
}
