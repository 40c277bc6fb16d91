using System.Collections.Generic;
using Game;
using Onyx;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Wrapper around the Unity NavMesh functions
/// </summary>
[ExecuteInEditMode]
public class NavMeshUtility 
    : OnyxBehavior
{
    private const float PositionScannerIncrement = 0.5f;

    #region public properties
    public static NavMeshPath PreallocatedNavMeshPath
    {
        get
        {
            if (s_navMeshPath == null)
            {
                s_navMeshPath = new NavMeshPath();
            }
            return s_navMeshPath;
        }
    }

    public static int WalkableAreasMask { get { return s_walkableAreasMask; } }
    public static int FlyingAreaMask { get { return s_flyingAreaMask; } }
    public static int JumpAreaMask { get { return s_jumpAreaMask; } }
    public static int DetectedTrapAreaMask { get { return s_detectedTrapAreaMask; } }
    #endregion

    #region public methods
    protected override void InitializeDefaultValues()
    {
        base.InitializeDefaultValues();

        s_walkableAreaIndex = NavMesh.GetAreaFromName("Walkable");
        s_streetAreaIndex = NavMesh.GetAreaFromName("Street");
        s_detectedTrapAreaIndex = NavMesh.GetAreaFromName("DetectedTrap");
        s_flyingAreaIndex = NavMesh.GetAreaFromName("Fly");
        s_jumpAreaIndex = NavMesh.GetAreaFromName("Jump");

        s_walkableAreaMask = 1 << s_walkableAreaIndex;
        s_streetAreaMask = 1 << s_streetAreaIndex;
        s_detectedTrapAreaMask = 1 << s_detectedTrapAreaIndex;
        s_flyingAreaMask = 1 << s_flyingAreaIndex;
        s_jumpAreaMask = 1 << s_jumpAreaIndex;

        s_walkableAreaCost = NavMesh.GetAreaCost(s_walkableAreaIndex);
        s_detectedTrapAreaCost = NavMesh.GetAreaCost(s_detectedTrapAreaIndex);
        s_streetAreaCost = NavMesh.GetAreaCost(s_streetAreaIndex);

        s_walkableAreasMask = s_walkableAreaMask | s_streetAreaMask | s_detectedTrapAreaMask;

        if (Application.isPlaying)
        {
            SetBiasToUseStreet(false);
            SetBiasToAvoidDetectedTraps(false);
        }
    }

    public static void SetBiasToUseStreet(bool on)
    {
        if (on)
        {
            NavMesh.SetAreaCost(s_streetAreaIndex, s_streetAreaCost);
        }
        else
        {
            NavMesh.SetAreaCost(s_streetAreaIndex, s_walkableAreaCost);
        }
    }

    public static void SetBiasToAvoidDetectedTraps(bool on)
    {
        if (on)
        {
            NavMesh.SetAreaCost(s_detectedTrapAreaIndex, s_detectedTrapAreaCost);
        }
        else
        {
            NavMesh.SetAreaCost(s_detectedTrapAreaIndex, s_walkableAreaCost);
        }
    }

    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, Mover mover)
    {
        return NavMesh.SamplePosition(sourcePosition, out hit, maxDistance, mover.NavMeshAreaMask);
    }

    public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int walkableAreaMask)
    {
        return NavMesh.SamplePosition(sourcePosition, out hit, maxDistance, walkableAreaMask);
    }

    public static bool SamplePosition(Vector3 sourcePosition, out Vector3 hitPosition, float maxDistance, int walkableAreaMask)
    {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(sourcePosition, out hit, maxDistance, walkableAreaMask))
        {
            hitPosition = hit.position;
            return true;
        }
        else
        {
            hitPosition = sourcePosition;
            return false;
        }
    }

    public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, Mover mover)
    {
        return NavMesh.FindClosestEdge(sourcePosition, out hit, mover.NavMeshAreaMask);
    }

    public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, Mover mover)
    {
        return NavMesh.Raycast(sourcePosition, targetPosition, out hit, mover.NavMeshAreaMask);
    }

    /// <summary>
    /// makes sure both source and target position are on navmesh before calling Raycast.
    /// Returns true if nothing obstructs the way or the obstruction is very close to targetPosition. False otherwise.
    /// </summary>
    public static bool RaycastSafe(Vector3 sourcePosition, Vector3 targetPosition, Mover mover)
    {
        Vector3 repositionedPos = Vector3.zero;
        if (!NavMeshUtility.IsPositionOnNavMesh(sourcePosition, mover) && NavMeshUtility.GetPositionOnNavMesh(sourcePosition, mover, out repositionedPos))
        {
            sourcePosition = repositionedPos;
        }
        if (!NavMeshUtility.IsPositionOnNavMesh(targetPosition, mover) && NavMeshUtility.GetPositionOnNavMesh(targetPosition, mover, out repositionedPos))
        {
            targetPosition = repositionedPos;
        }

        return (!NavMeshUtility.Raycast(sourcePosition, targetPosition, out s_tempNavMeshHit, mover) ||
            Math.Distance2DSquared(s_tempNavMeshHit.position, targetPosition) < 0.04f);
    }

    public static bool IsScreenPositionOnNavMesh(Vector3 position, Mover mover)
    {
        Camera mainCamera = OnyxMainCamera.MainCamera;
        if (!mainCamera)
        {
            return false;
        }
        Ray mouseRay = mainCamera.ScreenPointToRay(position);
        RaycastHit hit;
        if (GameUtilities.Raycast(mouseRay, out hit, Mathf.Infinity, LayerUtility.WalkableLayersMask) && IsPositionOnNavMesh(hit.point, mover))
        {
            return true;
        }
        return false;
    }

    public static bool IsPositionOnNavMesh(Vector3 position, int areaMask, float distanceBuffer = 0.001f)
    {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(position, out hit, 1.0f, areaMask))
        {
            float squareDistance = Math.Distance2DSquared(position, hit.position);
            if (squareDistance < distanceBuffer)
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsPositionOnNavMesh(Vector3 position, Mover mover)
    {
        return IsPositionOnNavMesh(position, mover.NavMeshAreaMask);
    }

    public static bool GetPositionOnNavMesh(Vector3 position, int navMeshLayerMask, int navMeshAreaMask, out Vector3 navMeshPosition)
    {
        RaycastHit hit;
        Vector3 rayOrigin = position;
        rayOrigin.y += 10f; // don't expect to fall through navmeshes more than 10m
        Ray ray = new Ray(rayOrigin, Vector3.down);
        if (GameUtilities.Raycast(ray, out hit, Mathf.Infinity, navMeshLayerMask) && IsPositionOnNavMesh(hit.point, navMeshAreaMask))
        {
            navMeshPosition = hit.point;
            return true;
        }
        navMeshPosition = position;
        return false;
    }

    public static bool GetPositionOnNavMesh(Vector3 position, Mover mover, out Vector3 navMeshPosition)
    {
        return GetPositionOnNavMesh(position, mover.NavMeshLayerMask, mover.NavMeshAreaMask, out navMeshPosition);
    }

    /// <summary>
    /// Finds the nearest position (not necessarily on a NavMesh) to the given origin by finding where a raycast would intersect the ground surface.
    /// Doesn't work for NavMesh edges attached to walls that are far off the ground. For that case use GetFarthestPositionInSight.
    /// Returns true if it succeeds.
    /// </summary>
    public static bool GetGroundPosition(Vector3 origin, float maxHeight, float maxDistance, Mover mover, out Vector3 groundPosition)
    {
        RaycastHit hit;
        if (GameUtilities.Raycast(origin + Vector3.up * maxHeight, Vector3.down, out hit, maxDistance,
            mover ? mover.NavMeshLayerMask : LayerUtility.WalkableLayersMask)) // mover.NavMeshLayerMask also includes moving platforms
        {
            // If the hit is a moving platform, don't count it. Otherwise counting another mover is probably a bug too, but I'm
            // hesitant to remove moving platforms from the NavMeshLayerMask for fear of breaking something else.
            if (hit.rigidbody == null)
            {
                groundPosition = hit.point;
                return true;
            }
        }
        groundPosition = origin;
        return false;
    }

    /// <summary>
    /// Finds the farthest point that you can see from the starting point through the NavMesh.
    /// </summary>
    public static Vector3 GetFarthestPositionInSight(Vector3 startPosition, float minDistance, float maxDistance, Mover mover)
    {
        const int kNumAxes = 16;

        // first see if we can get the full maxDistance from any of a bunch of rays shooting out of startPosition
        float startingAngle = UnityEngine.Random.Range(0, Mathf.PI * 2f);
        for (int i = 0; i < kNumAxes; ++i)
        {
            float theta = startingAngle + (i / (float)kNumAxes) * 2f * Mathf.PI;
            Vector3 direction = new Vector3(Mathf.Cos(theta), 0f, Mathf.Sin(theta));
            Vector3 end = startPosition + direction * maxDistance;
            Raycast(startPosition, end, out s_tempNavMeshHit, mover);
            if (s_tempNavMeshHit.distance >= minDistance)
            {
                return s_tempNavMeshHit.position;
            }
        }

        // OK, now we need to just find the farthest axis
        float farthestDistance = -1f;
        Vector3 farthestPosition = Vector3.zero;
        for (int i = 0; i < kNumAxes; ++i)
        {
            float theta = startingAngle + (i / (float)kNumAxes) * 2f * Mathf.PI;
            Vector3 direction = new Vector3(Mathf.Cos(theta), 0f, Mathf.Sin(theta));
            Vector3 end = startPosition + direction * maxDistance;
            Raycast(startPosition, end, out s_tempNavMeshHit, mover);
            if (s_tempNavMeshHit.distance > farthestDistance)
            {
                farthestDistance = s_tempNavMeshHit.distance;
                farthestPosition = s_tempNavMeshHit.position;
            }
        }
        return farthestPosition;
    }

    /// <summary>
    /// Finds the position closest to goalPosition but not further than maxDistance, along the navmesh in a straight line.
    /// This means that if there is a wall between start and end, and it is within maxDistance, you'll get a position somewhere near the wall.
    /// </summary>
    public static Vector3 GetPositionAlongPath(Vector3 startPosition, Vector3 goalPosition, float maxDistance, Mover mover)
    {
        Vector3 direction;
        Vector3 delta = goalPosition - startPosition;
        direction = delta.normalized;
        Vector3 end = startPosition + direction * maxDistance;

        // First see if the end point is on the NavMesh
        Vector3 repositionedEnd = Vector3.zero;
        if (GetPositionOnNavMesh(end, mover, out repositionedEnd))
        {
            return repositionedEnd;
        }

        // OK, just return the farthest point in that direction
        Raycast(startPosition, end, out s_tempNavMeshHit, mover);
        return s_tempNavMeshHit.position;
    }

    /// <summary>
    /// Finds the farthest unoccupied position on the line segment start-end, but not further than goal (it doesn't extend beyond the line to goal).
    /// Occupied here refers to the physics space of another mover. 
    /// Ignores not-isPathingObstacle movers like pickups and projectiles. 
    /// It does include sleeping non-walking enemies though, as we can't wake them up to move out of the way, and can't guarantee they'll move out of the way if we did.
    /// </summary>
    public static Vector3 GetFarthestUnoccupiedPositionAlongPath(Vector3 startPosition, Vector3 goalPosition, float extraSpaceRequired, Mover mover)
    {
        s_occupiedDistances.Clear();

        // The line
        Vector2 start = startPosition.ToVector2();
        Vector2 goal = goalPosition.ToVector2();

        // radius of the mover + extra space. There's probably a more accurate way to do this, see: http://www.uio.no/studier/emner/matnat/ifi/INF4130/v11/undervisningsmateriale/inf4130-path-finding-part2-v4.pdf
        float radius = mover.Radius + extraSpaceRequired;

        Vector2 startToGoal = goal - start;
        float startToGoalDistance = startToGoal.magnitude;
        float startToGoalPlusRadius = startToGoalDistance + radius;

        // unit vector pointing from start to goal
        startToGoal = startToGoal.normalized;

        // The line perpendicular to start-goal, used for dot product with start-to-potential-overlap lines
        Vector2 perp = new Vector2(startToGoal.y, -startToGoal.x);

        RangeManager rangeManager = RangeManager.Instance;
        RangeManager.Data data = rangeManager.GetMoverRange(startPosition.x, startToGoalPlusRadius);

        for (int j = data.m_start; j < data.m_end; ++j) 
        {
            Mover potentialOverlap = rangeManager.GetMover(j);
			if (potentialOverlap == null || potentialOverlap == mover || potentialOverlap.gameObject.activeInHierarchy == false)
            {
                continue;
            }                        
            
            // hack for now: We're only looking for other movers here, so even if we are considering a pickup, we are going to ignore them because we don't want to force the mover to do something else to pick it up
            if (!potentialOverlap.IsPathingObstacle())
            {
                continue;
            }
            
            // If the potential overlap is too far away from startPosition, skip it
            Vector2 offset = Math.Subtract2D(potentialOverlap.transform.position, startPosition);
            float potentialOverlapToStartSqr = offset.sqrMagnitude;
            float startToPotentialOverlapMax = startToGoalPlusRadius + potentialOverlap.Radius;
            if (potentialOverlapToStartSqr > startToPotentialOverlapMax * startToPotentialOverlapMax)
            {
                continue;
            } 

            // Project the potential overlap onto the start-goal line
            float dot = Vector2.Dot(startToGoal, offset);
            if (dot < 0) // Overlaps BEHIND the start position
            {
                continue;
            }
            
            // if the potential overlap is back-to-front close to the line segment... 
            float radiusPlusRadius = radius + potentialOverlap.Radius;
            float perpDot = Vector2.Dot(offset, perp);
            
            if (perpDot > radiusPlusRadius)
            {
                continue;
            }
            
            // Store the potential overlap. We want to make sure other overlaps aren't in the way of this result though!
            float m = Mathf.Sqrt(radiusPlusRadius * radiusPlusRadius - perpDot * perpDot);
            float occupiedStart = dot - m;
            float occupiedEnd = dot + m;
            s_occupiedDistances.Add(new Vector2(occupiedStart, occupiedEnd));
        }
        
        float finalResult = 0f;
        
        // Can we just get all the way to the goal? If so, don't bother looking any further
        if (IsDistanceUnoccupied(startToGoalDistance, -1))
        {
            finalResult = startToGoalDistance;
        }
        else
        {
            // Loop over all the occupied regions to find the one that gets us the farthest on the line segment
            for (int i = 0, count = s_occupiedDistances.Count; i < count; ++i)
            {
                Vector2 occupiedDistance = s_occupiedDistances[i];
                
                // Try the end of the occupied region first, which may be further
                float attempt = occupiedDistance.y;
                if (attempt > finalResult && attempt < startToGoalDistance && IsDistanceUnoccupied(attempt, i))
                {
                    finalResult = attempt;
                }
                // Otherwise try the start of the occupied region
                else
                {
                    attempt = occupiedDistance.x;
                    if (attempt > finalResult && attempt < startToGoalDistance && IsDistanceUnoccupied(attempt, i))
                    {
                        finalResult = attempt;
                    }
                }
            }
        }
        
        if (finalResult == 0f)
        {
            return startPosition;
        }
        
        if (finalResult == startToGoalDistance)
        {
            return goalPosition;
        }
        
        // Turn finalResult into a position along startToGoal
        Vector2 finalResultPosition = start + finalResult * startToGoal;
        Vector3 position = new Vector3(finalResultPosition.x, startPosition.y, finalResultPosition.y);
        Vector3 groundPosition = Vector3.zero;
        if (GetGroundPosition(position, 20f, 30f, mover, out groundPosition))
        {
            position = groundPosition;
        }
        return position;
    }
    #endregion

    #region private methods

    // Does the given distance not fall inside any of the occupied distances? 
    private static bool IsDistanceUnoccupied(float distance, int ignoreIndex)
    {
        for (int startCount = s_occupiedDistances.Count, i = 0; i < startCount; ++i)
        {
            if (i == ignoreIndex)
            {
                continue;
            }
            if (distance > s_occupiedDistances[i].x && distance < s_occupiedDistances[i].y)
            {
                return false;
            }
        }
        return true;
    }

    // Finds the nearest unoccupied position on the navmesh adjacent to the goal object
    private static bool NearestUnoccupiedPositionAdjacentToObject(GameObject goal, Mover mover, out Vector3 result)
    {
        s_occupiedAngles.Clear();

        Vector3 center = goal.transform.position;
        float radius = 0; 
        Mover goalMover = goal.GetComponent<Mover>();
        ISelectionCircle selectionCircle = goal.GetComponent<ISelectionCircle>();
        if (selectionCircle != null)
        {
            radius = selectionCircle.Radius;
        }
        s_potentialOverlap.Clear();
        Mover.GetMoversInRange(s_potentialOverlap, center, radius, 2 * mover.Radius + 0.05f, mover); // Get all overlapping + mover.Radius breathing space
        s_potentialOverlap.Remove(goalMover); // To make sure the goal itself isn't considered one of the potential overlaps as we wouldn't want it to be in our way
        
        Vector2 center2D = center.ToVector2();
        Vector2 moverPos2D = mover.transform.position.ToVector2();

        float goalMoverRadius = radius;
        float moverRadius = mover.Radius;

        Vector2 vectorCenterToMover = moverPos2D - center2D;
        Vector2 unitCenterToMover = vectorCenterToMover.normalized;
        
        // Find the arc of angles that line up with potential other movers' physics space that would be in our way of reaching goal
        for (int startCount = s_potentialOverlap.Count, i = 0; i < startCount; ++i) 
        {
            Mover potentialOverlap = s_potentialOverlap[i];
            Vector2 pos = potentialOverlap.transform.position.ToVector2();
            float overlapRadius = potentialOverlap.Radius;
            Vector2 vectorCenterToPotentialOverlap = pos - center2D;
            
            // If the potential overlap is too far away from center, skip it
            float squareDist = vectorCenterToPotentialOverlap.sqrMagnitude;
            if (squareDist > (goalMoverRadius + moverRadius + moverRadius + overlapRadius) * (goalMoverRadius + moverRadius + moverRadius + overlapRadius))
            {
                continue;
            }
            
            float magVectorCenterToPotentialOverlap = vectorCenterToPotentialOverlap.magnitude;
            
            if (magVectorCenterToPotentialOverlap > 0)
            {
                vectorCenterToPotentialOverlap /= magVectorCenterToPotentialOverlap;

                // Consider distance of potentialOverlap from center with law of cosines: a^2 = b^2 + c^2 - 2bc cos(A)
                // where a is the distance between the potential overlap center and the point on the line segment that is tangent to the potential overlap arc (arc of things that would be in the way of the goal-mover line)
                // b is distance between center and potentialOverlap
                // c is distance between center and point on the line segment above
                // A is the angle of the arc that we're tracking
                float cosa = (magVectorCenterToPotentialOverlap * magVectorCenterToPotentialOverlap + goalMoverRadius * goalMoverRadius - moverRadius * moverRadius) / (2 * magVectorCenterToPotentialOverlap);
                
                // Now find the angle between the mover direction and the potential overlap direction
                // I chose to use Vector3 Cross to take advantage of >vector math library, as the normal for Vector2 Cross doesn't return the sign.
                float angle = Mathf.Deg2Rad * Vector2.Angle(unitCenterToMover, vectorCenterToPotentialOverlap);
                var cross = Vector3.Cross(unitCenterToMover, vectorCenterToPotentialOverlap);
                float angleFromRightToGoal = angle * (cross.z > 0 ? -1 : 1);
                
                // angle being the inner angle of the triangle, so A/2 gives the center angle that we can use with +/- offsets from which we want to end up storing the arc in s_occupiedAngles
                float halfAngleOfArc = Mathf.Acos(cosa / (goalMoverRadius + moverRadius));
                
                // How often does the range [-pi, pi] loop around? In other words, how do we express -Pi/6 as 11/6 Pi?
                float delta = -Mathf.PI - (angleFromRightToGoal - halfAngleOfArc);
                float angleFromRightToGoalMinusHalfWrapped = angleFromRightToGoal - halfAngleOfArc + Mathf.Ceil(delta / (2 * Mathf.PI)) * 2 * Mathf.PI; 
                
                // And the same loop for angleFromRightToGoal plus half angle of arc
                delta = -Mathf.PI - (angleFromRightToGoal + halfAngleOfArc);
                float angleFromRightToGoalPlusHalfWrapped = angleFromRightToGoal + halfAngleOfArc + Mathf.Ceil(delta / (2 * Mathf.PI)) * 2 * Mathf.PI; 
                
                // Store the occupied angle range centered around the unit vector pointing at potentialOverlap
                Vector2 angles = new Vector2(angleFromRightToGoalMinusHalfWrapped, angleFromRightToGoalPlusHalfWrapped); // this is the angle moving "down" on the unit circle to the angle moving "up" 
                s_occupiedAngles.Add(angles);
            }
        }
        
        // perspective: consider the unit right: Vector3.right. 
        // Vector3.Cross(Vector3.right, unitCenterToMover), the z component tells you the sign of the angle between the two.
        float angleFromRight = Mathf.Deg2Rad * Vector2.Angle(Vector2.right, unitCenterToMover);
        var crossForNorm = Vector3.Cross(Vector2.right, unitCenterToMover);
        float angleFromRightToGoalY = angleFromRight * (crossForNorm.z > 0 ? -1 : 1);
        
        // Find the optimal angle to the far left and far right of the arc in a circular way
        float r = goalMoverRadius + moverRadius;
        bool foundAngle = false;
        Vector3 optimalLocation = Vector3.zero;
        float optimalAngle = 0f;
        Vector3 tempLocation = Vector3.zero;
        
        if (IsAngleUnoccupied(0, -1) && IsAngleValid(center, r, angleFromRightToGoalY, mover, out tempLocation))
        {
            optimalLocation = tempLocation;
            optimalAngle = 0f;
            foundAngle = true;       
        }
        else
        {
            for (int i = 0; i < s_occupiedAngles.Count; i++)
            {
                float occupiedAngleMinus;
                occupiedAngleMinus = s_occupiedAngles[i].x;
                float occupiedAnglePlus = s_occupiedAngles[i].y;

                if (!foundAngle || Mathf.Abs(occupiedAngleMinus) < Mathf.Abs(optimalAngle))
                {
                    if (IsAngleUnoccupied(occupiedAngleMinus, i) && IsAngleValid(center, r, angleFromRightToGoalY + occupiedAngleMinus, mover, out tempLocation))
                    {
                        optimalLocation = tempLocation;
                        optimalAngle = occupiedAngleMinus;
                        foundAngle = true;
                    }
                }
                
                if (!foundAngle || Mathf.Abs(occupiedAnglePlus) < Mathf.Abs(optimalAngle))
                {
                    if (IsAngleUnoccupied(occupiedAnglePlus, i) && IsAngleValid(center, r, angleFromRightToGoalY + occupiedAnglePlus, mover, out tempLocation))
                    {
                        optimalLocation = tempLocation;
                        optimalAngle = occupiedAnglePlus;
                        foundAngle = true;
                    }
                } 
            }
        }
        
        // take the one with the smallest absolute angle to angleFromCenterToGoal
        // it also has to have a position on the navmesh (and not be occupied)
        if (foundAngle == true)
        {
            result = optimalLocation;
            return true;
        }
        else
        {
            result = Vector3.zero;
            return false;
        }
    }

    private static float ClampAngle(float angle)
    {
        return angle + (Mathf.Ceil((-angle - Mathf.PI) / (2 * Mathf.PI)) * 2 * Mathf.PI);
    }

    // Does the given angle not intersect any of the filled angles? 
    private static bool IsAngleUnoccupied(float angle, int ignoreIndex)
    {
        for (int startCount = s_occupiedAngles.Count, i = 0; i < startCount; ++i)
        {
            if (i == ignoreIndex)
            {
                continue; // don't bother with checking if it overlaps if we know it overlaps 100% - this makes it possible to have a single angle in s_occupiedAngles
            }
            if (s_occupiedAngles[i].x > s_occupiedAngles[i].y )
            {
                if (angle > s_occupiedAngles[i].x || angle < s_occupiedAngles[i].y)
                {
                    return false;
                }
            }
            else
            {
                if (angle > s_occupiedAngles[i].x && angle < s_occupiedAngles[i].y)
                {
                    return false;
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Given a center and a radius, let's find the exact position on the circle that corresponds to angle
    /// </summary>
    private static bool IsAngleValid(Vector3 center, float radius, float angle, Mover mover, out Vector3 adjustedPosition)
    {
        Vector3 invalid = center + Quaternion.AngleAxis(Mathf.Rad2Deg * angle, Vector3.up) * Vector3.right * radius;
        return NavMeshUtility.GetPositionOnNavMesh(invalid, mover, out adjustedPosition);
    }

    public static Vector3 NearestUnoccupiedLocation(GameObject goal, float maxDistance, Mover mover)
    {
        Vector3 result = Vector3.zero;
        if (NearestUnoccupiedPositionAdjacentToObject(goal, mover, out result))
        {
            return result;
        }
        
        return NearestUnoccupiedLocation(goal.transform.position, maxDistance, mover);
    }
        
    // The implementation of this could be done more cleverly with angles instead of rays, and is a great target...
    // However, unlike GoToObject, we don't know an ending angle to reach... so counting up total movement from the mover though a GoToLocation would be difficult to do.
    public static Vector3 NearestUnoccupiedLocation(Vector3 start, float maxDistance, Mover mover)
    {
        float moverRadius = mover.Radius;

        // Objects are radius based and center based... chances are whatever radius check we do on the object center is useless since the physics sphere blocking the path could be on the other side of the mover...
        s_potentialOverlap.Clear();
        Vector3 startPos;
        bool startOnNavMesh = GetPositionOnNavMesh(start, mover, out startPos);
        
        if (startOnNavMesh)
        {
            start = startPos;
        }
        
        Mover.GetMoversInRange(s_potentialOverlap, start, moverRadius, maxDistance, mover); 
        
        // Is the starting position on the navmesh at all? If it's not, just move to the position on the navmesh, which might be occupied but oh well, you're on a path that takes you off the navmesh, you're already failing
        // Note that we are guaranteed to be on maxDistance distance away from the start with this check
        if (!startOnNavMesh)
        {
            bool sampledPosition = SamplePosition(start, out s_tempNavMeshHit, maxDistance, mover);
            if (sampledPosition)
            {
                startPos = s_tempNavMeshHit.position;
                 Mover overlappedMover = GetOverlappedMover(s_potentialOverlap, startPos, moverRadius); 
                 if (overlappedMover == null)
                 {
                     return startPos;
                 }
            }
        }
        Mover overlap = GetOverlappedMover(s_potentialOverlap, start, moverRadius);
        NavMeshPath path = PreallocatedNavMeshPath;
        
        // Check outwards ring to make sure we've got a close-by position
        if (overlap == null)
        {
            if (startOnNavMesh)
            {
                return start;
            }
        }
        else
        {
            // Try norm (start - overlap pos) + overlap pos 
            Vector2 overlapNorm = Math.Subtract2D(start, overlap.transform.position);
            overlapNorm.Normalize();
            
            // Fix for if overlap pos == start pos
            if (overlapNorm.sqrMagnitude < float.Epsilon)
            {
                overlapNorm.x = -1f;
            }
            
            Vector3 overlapNormPosition = overlap.transform.position + (overlapNorm * (moverRadius + overlap.Radius + 0.05f)).ToVector3();
            overlap = GetOverlappedMover(s_potentialOverlap, overlapNormPosition, moverRadius);
            if (overlap == null && GetPositionOnNavMesh(overlapNormPosition, mover, out startPos))
            {
                overlapNormPosition = startPos;
                if (!startOnNavMesh)
                {
                    return overlapNormPosition;
                }
                else if (mover.NavMeshCalculatePath(start, overlapNormPosition, path) && path.status == NavMeshPathStatus.PathComplete)
                {
                    return overlapNormPosition;
                }
            }
        }
        
        // Move outwards in rings
        float i = PositionScannerIncrement;
        float ringCircumference = Mathf.PI * 2;
        while (i < maxDistance)
        {
            float numPoints;
            float radialInc;
            float circumferenceAtStep = ringCircumference * i;
            
            // circumferenceAtStep / 0.5f = arcLength / radialInc
            numPoints = circumferenceAtStep / PositionScannerIncrement;
            radialInc = ringCircumference / numPoints;
            
            for (float a = 0; a < ringCircumference; a += radialInc)
            {
                Vector3 pos;
                pos.x = Mathf.Cos(a);
                pos.y = 0;
                pos.z = Mathf.Sin(a);
                pos *= i;
                pos += start;
                overlap = GetOverlappedMover(s_potentialOverlap, pos, moverRadius);
                if (overlap == null && GetPositionOnNavMesh(pos, mover, out startPos))
                {
                    pos = startPos;
                    if (!startOnNavMesh)
                    {
                        return pos;
                    }
                    else // Does calculating a path to this point exist and is the path on the mesh?
                    {
                        if (NavMesh.CalculatePath(start, pos, int.MaxValue, path) && path.status == NavMeshPathStatus.PathComplete)
                            
                        {
                            return pos;
                        }
                    }
                }
                
            }
            
            i += PositionScannerIncrement;
        }
        
        // No empty positions around it... just sit on top of it... / wait here I guess..?
        return start;
    }

    // Returns the potential overlap if there is one
    private static Mover GetOverlappedMover(List<Mover> movers, Vector3 start, float radius)
    {
        for (int i = 0, count = movers.Count; i < count; ++i)
        {
            Mover potentialOverlap = movers[i];
            float dist = Math.Distance2DSquared(potentialOverlap.transform.position, start);
            float radii = potentialOverlap.Radius + radius;
            radii *= radii;
            if (radii >= dist)
            {
                return potentialOverlap;
            }
        }
        return null;
    }

    public static Vector2 GetClosestPositionAlongLineSegmentToGoal(Vector3 lineStart, Vector3 lineEnd, Vector3 goal)
    {
        return GetClosestPositionAlongLineSegmentToGoal(lineStart.ToVector2(), lineEnd.ToVector2(), goal.ToVector2());
    }

    public static Vector2 GetClosestPositionAlongLineSegmentToGoal(Vector2 lineStart, Vector2 lineEnd, Vector2 goal)
    {
        //http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
        float lineLength = (lineEnd - lineStart).sqrMagnitude;
        if (lineLength == 0.0)
        {
            return lineStart; // segment is a point...
        }
        
        float goalDotLine = Vector2.Dot(goal - lineStart, lineEnd - lineStart) / lineLength;
        goalDotLine = Mathf.Clamp(goalDotLine, 0f, 1f);
        Vector2 pointOnLine = lineStart + goalDotLine * (lineEnd - lineStart);
        return pointOnLine;
    }
    
    // NOTE: Potentially extremely expensive, testing revealed spikes of 40ms or greater to calculate a pathing distance from Magician's PlantTree ability
    public static float GetPathingDistance(Mover mover, Vector3 start, Vector3 end, bool allowPartialPath = false)
    {
        if (mover.NavMeshCalculatePath(start, end, PreallocatedNavMeshPath))
        {
            if (!allowPartialPath && PreallocatedNavMeshPath.status == NavMeshPathStatus.PathPartial)
            {
                return float.MaxValue;
            }

            // PreallocatedNavMeshPath.corners is not allocation free (https://docs.unity3d.com/ScriptReference/NavMeshPath-corners.html)
            int count = PreallocatedNavMeshPath.GetCornersNonAlloc(s_corners);
            if (count <= 0)
            {
                return 0f;
            }
            float distance = Math.Distance2D(start, s_corners[0]);
            for (int i = 1; i < count; ++i)
            {
                distance += Math.Distance2D(s_corners[i - 1], s_corners[i]);
            }
            return distance;
        }
        return float.MaxValue;
    }

    #endregion
    #region private fields

    private static int s_walkableAreaIndex;
    private static int s_streetAreaIndex;
    private static int s_detectedTrapAreaIndex;
    private static int s_flyingAreaIndex;
    private static int s_jumpAreaIndex;

    private static int s_walkableAreaMask;
    private static int s_streetAreaMask;
    private static int s_detectedTrapAreaMask;
    private static int s_flyingAreaMask;
    private static int s_jumpAreaMask;

    private static float s_walkableAreaCost;
    private static float s_streetAreaCost;
    private static float s_detectedTrapAreaCost;

    // Combined mask containing all valid areas that mover can walk across
    private static int s_walkableAreasMask;

    // This is a pre-allocated path for NavMeshUtility's internal queries so that it doesn't do garbage collection.
    // This is only valid until the next query is made that uses the mover's path.
    private static NavMeshPath s_navMeshPath;

    // Pre-allocated hit result to avoid GC
    private static NavMeshHit s_tempNavMeshHit;

    private static List<Vector2> s_occupiedDistances = new List<Vector2>(20); // 20 is completely arbitrary
    private static List<Vector2> s_occupiedAngles = new List<Vector2>(20); // 20 is completely arbitrary
    private static List<Mover> s_potentialOverlap = new List<Mover>(20);
    
    // used instead of NavMeshPath.corners to avoid allocation
    public static Vector3[] s_corners = new Vector3[50];

    #endregion
}
