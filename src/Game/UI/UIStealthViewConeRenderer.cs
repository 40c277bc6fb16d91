/*
 * Builds one mesh of stealth vision cones for the AI characters in screen range. Each cone has a
 * textured border along its two edges and its inner arc, plus a fan whose alpha fades with
 * distance and which walls cut short. Each FillBuffers pass walks the factions, picks a color and
 * fade-in alpha, and gathers points where wall geometry crosses the eye-height plane or the outer
 * arc. It keeps the points in sight, sorts them around the cone and stitches triangles between
 * them and the inner arc. Wall triangles are cached from meshes on the Wall layer at awake and
 * after each level load.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;

namespace Game.UI
{
    public class UIStealthViewConeRenderer : GUICastingElement
    {
        [Tooltip("Duration (in seconds) of the Alpha When Triggered animation.")]
        public float AlphaWhenTriggeredDuration = 0.5f;

        [Tooltip("Curve used to animate the circle alpha immediately after the circle is revealed.")]
        public AnimationCurve AlphaWhenTriggered;

        public Material   Material;
        public Color      NormalColor;
        public Color      DetectingColor;

        /// <summary>
        /// Color of the cone being built; VertSpecifyAlpha copies it into every vertex, so it must
        /// be set before that cone adds any vertex.
        /// </summary>
        private Color     m_currentColor;

        [Tooltip("The V-coordinate on the texture where the tiling section begins.")]
        public float      TileCutoffV = 0.5f;
        [Tooltip("The width/height ratio of the corner potion of the texture.")]
        public float      CornerAspectRatio;
        [Tooltip("The width of the cone borders.")]
        public float      LineWidth = 0.1f;
        [Tooltip("Margin between the selection circle and the stealth cone.")]
        public float      InnerMargin = 0.05f;
        [Tooltip("In degrees per vertex.")]
        public float      InnerArcAngResolution = 10f;
        [Tooltip("In degrees per vertex.")]
        public float      OuterArcMinAngResolution = 10f;
        public float      FadeOutMaxDist = 5f;

        public bool SmoothArc = true;
        public bool CheckFalloffCCW = true;
        public bool CheckFalloffCW = true;
        public bool DebugRaycasts;
        public bool DebugWallmesh;
        public bool DebugArcVerts;
        public bool DebugFalloffCasts;

        /// <summary>
        /// Mask of the "Wall" layer, shared by all instances and reassigned by each awake; every
        /// raycast and the wall-mesh filter use it.
        /// </summary>
        private static int BlockerLayers;

        /// <summary>
        /// Holds mesh data in the mesh's local space; FillBuffers transforms it to world space each
        /// pass, so moved walls are followed.
        /// </summary>
        private class WallMeshInfo
        {
            public MeshFilter   Filter;
            public Vector3[]    Vertices;
            public int[]        Triangles;
        }
        
        private List<WallMeshInfo>  m_wallMeshes     = new List<WallMeshInfo>();
        /// <summary>
        /// Candidate points for the current controller, rebuilt per controller; only those passing
        /// CheckLosTo become arc vertices.
        /// </summary>
        private List<Vector3>       m_wallMeshCorners= new List<Vector3>();
        /// <summary>
        /// Visible boundary points of the current cone, deduplicated by AddArcVert and sorted by
        /// PostprocessArcVertices; the stealth-area loop may insert points while iterating.
        /// </summary>
        private List<Vector3>       m_arcVerts       = new List<Vector3>();

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            BlockerLayers = LayerUtility.FindLayerMask( "Wall" );
            // 2001 is one past Unity's Geometry queue (2000), so the cones render after opaque
            // objects.
            Material.renderQueue = 2001;
            Initialize();
            // Caches the walls present at awake; the subscription below repeats this for each
            // loaded level.
            FindWallMeshes();
            GameState.OnLevelLoaded.Subscribe( OnLevelLoaded );
        }

        protected override void OnyxDestroy()
        {
            GameState.OnLevelLoaded.UnsubscribeSafe( OnLevelLoaded );
            base.OnyxDestroy();
        }

        private void OnLevelLoaded( string sceneName )
        {
            FindWallMeshes();
        }

        private void FindWallMeshes()
        {
            // Cleared first so a reload replaces the cached walls instead of appending to them.
            m_wallMeshes.Clear();
            MeshFilter[] allMeshFilters = FindObjectsOfType<MeshFilter>();
            for ( int mI = 0; mI < allMeshFilters.Length; ++mI )
            {
                if ( allMeshFilters[mI].mesh == null )
                    continue;
                // Keeps a filter only if its object's layer bit is in BlockerLayers; an object on
                // layer 9 passes only if bit 1 << 9 is set.
                if ( ( ( 1 << allMeshFilters[mI].gameObject.layer ) & BlockerLayers ) == 0 )
                    continue;

                // Unity's mesh accessors return new arrays on each read, so the arrays are read
                // once here and FillBuffers works from these copies.
                m_wallMeshes.Add( new WallMeshInfo
                {
                    Filter      = allMeshFilters[mI],
                    Vertices    = allMeshFilters[mI].mesh.vertices,
                    Triangles   = allMeshFilters[mI].mesh.triangles,
                } );
            }
        }

        public void UpdateMesh()
        {
            // Fill runs before load so the loaded data is this call's geometry.
            FillBuffers();
            LoadBuffers();
        }

        public void ClearStealthBuffers()
        {
            // Loads emptied buffers, leaving no cone geometry.
            ClearBuffers();
            LoadBuffers();
        }

        protected override Material GetDefaultMaterial()
        {
            return Material;
        }

        /// <summary>
        /// True only if the stealth manager allows it and the character is under the cursor, the
        /// HUD highlight is on, or a vision detection happened within the last 0.5 s of real time.
        /// </summary>
        private bool ShouldDrawVisionCone( AIController detector )
        {
            if ( !UIStealthManager.ShouldDrawStealthElements( detector ) )
                return false;

            if ( GameCursor.CharacterUnderCursor != detector.gameObject
                && !InGameHUD.Instance.HighlightActive
                && detector.GetLastDetectionTimestamp( DetectionType.Vision ) < Time.realtimeSinceStartup - 0.5f )
                return false;

            return true;
        }

        protected override void FillBuffers()
        {
            // Cleared once per pass; every controller's cone is appended into the same buffers.
            ClearBuffers();

            RangeManager rangeManager = RangeManager.Instance;
            if ( rangeManager == null )
                return;

            RangeManager.Data range = rangeManager.GetFactionScreenRange( rangeManager.LargestPerceptionDistance );
            for ( int fI = range.m_start; fI < range.m_end; ++fI )
            {
                Faction faction = rangeManager.GetFaction( fI );
                if ( faction == null )
                    continue;

                AIController aiController = faction.AIController;
                if ( aiController == null )
                    continue;

                if ( !ShouldDrawVisionCone( aiController ) )
                {
                    // Resetting while hidden restarts the AlphaWhenTriggered fade each time the
                    // cone reappears.
                    aiController.TimeSinceStartedSeeing = 0f;
                    continue;
                }

                float fov = aiController.StealthedCharacterVisionDistance;
                float fovAngle = aiController.StealthedCharacterVisionAngle;

                if ( fov <= 0 || fovAngle <= 0 )
                    continue;

                // DetectingColor while the last vision detection is within 0.2 s of this frame's
                // real time, otherwise NormalColor.
                m_currentColor = ( aiController.GetLastDetectionTimestamp( DetectionType.Vision ) < TimeController.Instance.RealtimeSinceStartupThisFrame - 0.2f )
                    ? NormalColor
                    : DetectingColor;

                // With duration 0.5, a cone visible for 0.25 s samples the curve at 0.5; the timer
                // advances only after sampling, so the first visible pass samples at 0.
                m_currentColor.a *= AlphaWhenTriggered.Evaluate( aiController.TimeSinceStartedSeeing / AlphaWhenTriggeredDuration );
                aiController.TimeSinceStartedSeeing += Time.unscaledDeltaTime;

                // Geometry reaches the smaller of FadeOutMaxDist and vision distance; 12-unit
                // vision with FadeOutMaxDist 5 draws to 5.
                float fadeoutDist = Mathf.Min( FadeOutMaxDist, fov );
                float fadeoutDistSqr = fadeoutDist * fadeoutDist;

                Mover mover = aiController.GetComponent<Mover>();
                float radius = (bool) mover ? mover.Radius : 0.2f;

                Vector3 origin = aiController.transform.position;
                // Visibility is traced from 1 unit above the character while vertices sit at
                // ground level, so losHeight is subtracted from traced points before they become
                // vertices.
                Vector3 losHeight = new Vector3( 0, 1f, 0 );
                Vector3 losOrigin = origin + losHeight;
                Vector3 facing = aiController.transform.forward;
                
                // A 90° cone gives -45 and +45; a negative angle about up turns left in Unity, so
                // A is the left edge and B the right.
                float angleA = -fovAngle * 0.5f, angleB = fovAngle * 0.5f;

                float characterFacing = aiController.transform.localEulerAngles.y;
                Quaternion quatA      = Quaternion.AngleAxis( angleA, Vector3.up );
                Quaternion quatB      = Quaternion.AngleAxis( angleB, Vector3.up );
                Vector3    coneDirA   = quatA * facing;
                Vector3    coneDirB   = quatB * facing;

                // These rotations turn vectors before the atan2 and CompareCW comparisons below
                // and place inserted arc points.
                Quaternion worldToFacing = Quaternion.AngleAxis( characterFacing + angleA, Vector3.up );
                Quaternion facingToWorld = Quaternion.Inverse( worldToFacing );

                // Both offsets point into the cone: up × dirA is right of edge A and dirB × up is
                // left of edge B; for forward (0,0,1), up × forward = (1,0,0).
                Vector3 coneACross = Vector3.Cross( Vector3.up, coneDirA ).normalized;
                Vector3 coneBCross = Vector3.Cross( coneDirB, Vector3.up ).normalized;
                Vector3 lineSideAOffset = coneACross * LineWidth;
                Vector3 lineSideBOffset = coneBCross * LineWidth;

                Vector3 outerA = coneDirA * fadeoutDist;
                Vector3 outerB = coneDirB * fadeoutDist;

                // A radius of 0.5 with margin 0.05 puts the inner edge at 0.55.
                float innerDist = radius + InnerMargin;  // inner edge of the cone
                Vector3 innerA = coneDirA * innerDist;
                Vector3 innerB = coneDirB * innerDist;
                
                float cornerDist = LineWidth / CornerAspectRatio;
                // The corner section of each edge ends here and tiling begins; VertCalculateAlpha
                // also starts fading at this distance.
                float cornerInnerDist = innerDist + cornerDist;
                Vector3 cornerInnerA = coneDirA * cornerInnerDist;
                Vector3 cornerInnerB = coneDirB * cornerInnerDist;

                m_wallMeshCorners.Clear();
                Plane xzUpPlane = new Plane( Vector3.up, losOrigin );

                // Trace to corners of nearby wall meshes.
                for ( int wmI = 0; wmI < m_wallMeshes.Count; ++wmI )
                {
                    if ( m_wallMeshes[wmI].Filter == null )
                        continue;

                    Transform   meshTransform = m_wallMeshes[wmI].Filter.transform;
                    int[]       triangles = m_wallMeshes[wmI].Triangles;
                    Vector3[]   vertices = m_wallMeshes[wmI].Vertices;
                    for ( int triI = 0; triI < triangles.Length; triI += 3 )
                    {
                        Vector3 A = meshTransform.TransformPoint( vertices[triangles[triI + 0]] );
                        Vector3 B = meshTransform.TransformPoint( vertices[triangles[triI + 1]] );
                        Vector3 C = meshTransform.TransformPoint( vertices[triangles[triI + 2]] );

                        Vector3 hitPoint;
                        // Edges with equal endpoint heights are parallel to the plane and skipped;
                        // a vertical wall quad thus yields points at its sides, and shared edges
                        // give repeats that AddArcVert drops.
                        if ( A.y != B.y && GetEdgePlaneIntersection( A, B, xzUpPlane, out hitPoint ) )
                            m_wallMeshCorners.Add( hitPoint );
                        if ( B.y != C.y && GetEdgePlaneIntersection( B, C, xzUpPlane, out hitPoint ) )
                            m_wallMeshCorners.Add( hitPoint );
                        if ( C.y != A.y && GetEdgePlaneIntersection( C, A, xzUpPlane, out hitPoint ) )
                            m_wallMeshCorners.Add( hitPoint );
                    }
                }

                // Begin arc vertices with the edges of the cone at max radius.
                float angleStart    = characterFacing + angleA;
                float angleStartRad = ( Mathf.Deg2Rad * angleStart );
                // Sin for x and cos for z follow Unity yaw, where 0 faces +z; yaw 90 gives (1,0,0)
                // times the distance.
                Vector3 prevOuterArcPoint = new Vector3( Mathf.Sin( angleStartRad ), 0f, Mathf.Cos( angleStartRad ) ) * fadeoutDist + losOrigin;
                
                // Trace along the arc.
                for ( float ang = angleStart; ang < characterFacing + angleB + OuterArcMinAngResolution; ang += OuterArcMinAngResolution )
                {
                    // Sampling stops once the angle passes edge B, so the last segment reaches or
                    // overshoots B by less than a step.
                    float angRad = Mathf.Deg2Rad * ang;
                    Vector3 arcPoint = new Vector3( Mathf.Sin( angRad ), 0f, Mathf.Cos( angRad ) ) * fadeoutDist + losOrigin;

                    Vector3 hit;
                    // Casting both ways between consecutive samples records both faces of a wall
                    // crossing the arc.
                    if ( RawRaycast( arcPoint, prevOuterArcPoint, out hit ) )
                        m_wallMeshCorners.Add( hit );
                    if ( RawRaycast( prevOuterArcPoint, arcPoint, out hit ) )
                        m_wallMeshCorners.Add( hit );

                    prevOuterArcPoint = arcPoint;
                }

                // Trace to wall corners, and push the raycasts through.
                m_arcVerts.Clear();
                for ( int wmI = 0; wmI < m_wallMeshCorners.Count; ++wmI )
                {
                    // Only corners in range, inside the cone narrowed by LineWidth, and with a
                    // clear line become arc vertices.
                    CheckLosTo( m_wallMeshCorners[wmI], origin + losHeight, angleA, angleB, characterFacing, fadeoutDist, LineWidth );
                }
                // Each edge ray adds one vertex: at full range, at its hit point, or just off the
                // origin.
                CheckLosNoTarget( origin + losHeight + coneDirA * fadeoutDist, origin + losHeight, fadeoutDist );
                CheckLosNoTarget( origin + losHeight + coneDirB * fadeoutDist, origin + losHeight, fadeoutDist );

                // Sort arc vertices clockwise.
                PostprocessArcVertices( origin + losHeight, characterFacing + angleA, fadeoutDist );


                // Cone bordering: draw rectangles at the sides which are always axis-oriented.
                int baseV = m_vertList.Count;

                // Cone A (left side, vertex upon entry)
                VertSpecifyAlpha( origin, outerA,                       new Vector2( 0f, 1f            ), 0 );
                // The outer pair starts at fade distance with alpha 0; the stealth-area loop later
                // moves coneAVert + 0 to the first arc vertex and + 1 to the hit along the
                // inward-offset ray.
                VertSpecifyAlpha( origin, outerA + lineSideAOffset,     new Vector2( 1f, 1f            ), 0 );
                VertSpecifyAlpha( origin, cornerInnerA,                 new Vector2( 0f, TileCutoffV   ), 1 );
                VertSpecifyAlpha( origin, cornerInnerA + lineSideAOffset,new Vector2( 1f, TileCutoffV  ), 1 );
                // A strip indices: +0/+1 outer, +2/+3 corner end, +4/+5 inner edge, with odd
                // indices offset inward.
                int coneAVert = baseV;

                Triangle( baseV + 0, baseV + 1, baseV + 2 );
                Triangle( baseV + 1, baseV + 2, baseV + 3 );

                // (second half, vertex upon exit)
                VertSpecifyAlpha( origin, innerA,                       new Vector2( 0f, 0f            ), 1 );
                VertSpecifyAlpha( origin, innerA + lineSideAOffset,     new Vector2( 1f, 0f            ), 1 );

                Triangle( baseV + 2, baseV + 3, baseV + 4 );
                Triangle( baseV + 3, baseV + 4, baseV + 5 );

                baseV = m_vertList.Count;

                // Cone B (right side, vertex upon exit)
                VertSpecifyAlpha( origin, outerB + lineSideBOffset,     new Vector2( 1f, 1f            ), 0 );
                VertSpecifyAlpha( origin, outerB,                       new Vector2( 0f, 1f            ), 0 );
                VertSpecifyAlpha( origin, cornerInnerB + lineSideBOffset,new Vector2( 1f, TileCutoffV  ), 1 );
                VertSpecifyAlpha( origin, cornerInnerB,                 new Vector2( 0f, TileCutoffV   ), 1 );
                // B adds the offset vertex first, so +0, +2 and +5 are offset inward; the loop
                // later sets +0 to the edge-B hit and +1 to the last arc vertex.
                int coneBVert = baseV;

                Triangle( baseV + 0, baseV + 1, baseV + 2 );
                Triangle( baseV + 1, baseV + 2, baseV + 3 );

                // (second half, vertex upon entry)
                VertSpecifyAlpha( origin, innerB,                       new Vector2( 0f, 0f            ), 1 );
                VertSpecifyAlpha( origin, innerB + lineSideBOffset,     new Vector2( 1f, 0f            ), 1 );

                Triangle( baseV + 2, baseV + 3, baseV + 4 );
                Triangle( baseV + 4, baseV + 5, baseV + 2 );

                
                /* Cone arc */


                // Maximum radius at inner side
                float coneArcDeg        = Mathf.Max( 0, fovAngle - 114.59156f * Mathf.Atan( LineWidth / innerDist ) );
                // The arc spans the cone angle minus twice the angle LineWidth subtends at
                // innerDist (114.59156 is 2 × 57.29578, radians to degrees), at the radius of the
                // inner offset corners. LineWidth 0.1 with innerDist 0.55: 2·atan(0.182) ≈ 20.6°,
                // so a 90° cone gets 69.4° of arc at radius ≈ 0.559.
                float coneArcHalfRadius = Mathf.Sqrt( LineWidth * LineWidth + innerDist * innerDist );

                int baseArcVert = m_vertList.Count;

                // 69.4° with a 10° step gives 7 segments and 8 vertex pairs.
                int arcVertCount = Mathf.CeilToInt( coneArcDeg / InnerArcAngResolution );
                int lastArcVertL = -1;
                bool lastArcUsedUvX = false;
                // These two u-values alternate between successive pairs; the alternation continues
                // into the stealth area's arc vertices.
                float uvXL = 0.896551724137931f;
                float uvXR = 0.965517241379310f;
                for ( int arcI = 0; arcI <= arcVertCount; ++arcI )
                {
                    float deg;
                    // The last pair is set to exactly half the arc, so it lands on the right end
                    // without rounding drift.
                    if ( arcI < arcVertCount )
                        deg = coneArcDeg * ( arcI / (float) arcVertCount - 0.5f );
                    else
                        deg = coneArcDeg * 0.5f;

                    Quaternion coneArcRotation = Quaternion.AngleAxis( deg, Vector3.up );
                    Vector3 coneFaceDir = coneArcRotation * facing;

                    baseV = m_vertList.Count;

                    // Each pair has an inner vertex at v = 0 and one cornerDist farther out at v =
                    // TileCutoffV.
                    VertSpecifyAlpha( origin, coneFaceDir * coneArcHalfRadius          , new Vector2( lastArcUsedUvX ? uvXL : uvXR, 0f            ), 1 );
                    VertSpecifyAlpha( origin, coneFaceDir * ( coneArcHalfRadius + cornerDist ), new Vector2( lastArcUsedUvX ? uvXL : uvXR, TileCutoffV   ), 1 );
                    // From the second pair on, a quad joins the previous pair to this one.
                    if ( lastArcVertL >= 0 )
                    {
                        Triangle( lastArcVertL + 0, lastArcVertL + 1, baseV );
                        Triangle( lastArcVertL + 1, baseV           , baseV + 1 );
                    }
                    lastArcVertL = baseV;
                    lastArcUsedUvX = !lastArcUsedUvX;
                }

                // Fills the gaps between each strip's offset corner and the nearest inner-arc
                // outer vertex: the first pair for A, the last vertex added for B.
                Triangle( coneAVert     + 5, coneAVert + 3, baseArcVert         + 1 );
                Triangle( coneBVert     + 5, coneBVert + 2, m_vertList.Count    - 1 );

                
                /* Cone stealth area */


                int arcEdgeV   = m_vertList.Count;
                // Fan state: toA is the last boundary vertex emitted, arcPrevCtr the inner-arc
                // vertex the fan is attached to, toB the next inner-arc outer vertex, arcPrevV the
                // last vertex emitted, ccw whether the next gap may be smoothed.
                int arcPrevV    = coneAVert          + 1;
                int toA         = coneAVert          + 1;
                int toB         = baseArcVert        + 3;
                int arcPrevCtr  = baseArcVert        + 1;
                bool ccw        = true;

                Triangle( baseArcVert + 1, coneAVert + 1, coneAVert + 3 );

                // Caps the smoothing points inserted per cone at 50.
                int arcEdgeEnd = 50;  // safeguard

                for ( int arcI = 0; arcI < m_arcVerts.Count; ++arcI )
                {
                    // Lowered to ground height to match the border and arc vertices.
                    Vector3 vert = m_arcVerts[arcI] - losHeight;

                    bool hasInsertedArcVert = false;

                    if ( arcI == 0 )
                    {
                        Vector3 edgeAPoint;
                        // The cast runs from eye height toward the point nudged inward by
                        // LineWidth, at most fadeoutDist; a hit means a wall cuts that side short,
                        // so the next gap is not smoothed.
                        if ( RawRaycast( m_arcVerts[arcI] + lineSideAOffset, losOrigin, out edgeAPoint, fadeoutDist ) )
                            ccw = false;
                        m_vertList[coneAVert + 0] = vert;
                        m_vertList[coneAVert + 1] = edgeAPoint - losHeight;
                    }
                    else
                    {
                        if ( SmoothArc )
                        {
                            if ( ccw && arcEdgeEnd > 0 )
                            {
                                Vector3 prevVert = m_vertList[arcPrevV];

                                // Both vectors are rotated alike and measured by atan2 of z and x;
                                // height is ignored.
                                Vector3 coneOrigin  = facingToWorld * ( m_arcVerts[arcI] - losOrigin );
                                Vector3 prevVertPos = facingToWorld * ( prevVert - origin );
                                    
                                float   rayAngle    = Mathf.Atan2( coneOrigin.z,  coneOrigin.x  );
                                float   prevAngle   = Mathf.Atan2( prevVertPos.z, prevVertPos.x );
                                    
                                float   angleDiff   = rayAngle - prevAngle;
                                float   angleMargin = Mathf.Deg2Rad * OuterArcMinAngResolution;

                                // A gap wider than one step inserts a far-circle point one step
                                // past the previous vertex. It is inserted at arcI, so it is
                                // handled now and the original moves to arcI + 1, repeating until
                                // close: a 35° gap with 10° steps gives points at 10°, 20°, 30°,
                                // then the original.
                                if ( angleDiff > angleMargin || angleDiff < -angleMargin )
                                {
                                    float midAngle = prevAngle + Mathf.Sign( angleDiff ) * angleMargin;
                                    Vector3 midPosFacing  = new Vector3( Mathf.Cos( midAngle ), 0f, Mathf.Sin( midAngle ) );
                                    Vector3 midPosWorld = worldToFacing * midPosFacing * fadeoutDist + losOrigin;

                                    m_arcVerts.Insert( arcI, midPosWorld );
                                    vert = m_arcVerts[arcI] - losHeight;
                                    --arcEdgeEnd;
                                    hasInsertedArcVert = true;
                                }
                            }
                        }

                        // Otherwise the flag marks a vertex on the far circle: squared distance
                        // from origin at least fadeoutDistSqr minus 0.001.
                        if ( !hasInsertedArcVert )
                        {
                            Vector3 vert2 = ( m_arcVerts[arcI] - origin );
                            hasInsertedArcVert = vert2.sqrMagnitude >= fadeoutDistSqr - 0.001f;
                        }
                    }


                    // The last sorted point places the B strip's outer pair the same way as A's.
                    if ( arcI == m_arcVerts.Count - 1 )
                    {
                        Vector3 edgeBPoint;
                        RawRaycast( m_arcVerts[arcI] + lineSideBOffset, losOrigin, out edgeBPoint, fadeoutDist );
                        m_vertList[coneBVert + 0] = edgeBPoint - losHeight;
                        m_vertList[coneBVert + 1] = vert;
                    }

                    if ( arcI > 0 && arcI < m_arcVerts.Count - 1 )
                    {
                        // Once toB has wrapped to coneBVert + 2, no inner-arc vertices remain to
                        // attach here.
                        if ( toB != coneBVert + 2 )
                        {
                            Vector3 coneOrigin = facingToWorld * ( vert - losOrigin );
                            Vector3 coneTo     = facingToWorld * ( m_vertList[arcPrevCtr >= 0 ? arcPrevCtr : coneAVert + 3] - losOrigin );

                            // When this boundary vertex is at or clockwise past the current
                            // inner-arc vertex, one triangle advances the fan by one inner vertex;
                            // remaining ones are joined after the loop.
                            if ( CompareCW( coneOrigin, coneTo ) >= 0 )
                            {
                                Triangle( arcPrevCtr >= 0 ? arcPrevCtr : coneAVert + 3, toB, toA );
                                arcPrevCtr = toB;
                                toB += 2;
                                if ( toB >= arcEdgeV )
                                    toB = coneBVert + 2;
                            }
                        }

                        Vector2 vertUv = new Vector2( lastArcUsedUvX ? uvXL : uvXR, 1 );

                        Vector3 vertDir = m_arcVerts[arcI] - losOrigin;
                        vertDir.Normalize();
                        // dir × up points left of the ray, toward edge A; for dir (0,0,1) it is
                        // (-1,0,0). It is negated for the B side.
                        Vector3 vertOut = Vector3.Cross( vertDir, Vector3.up );
                        vertOut.Normalize();

                        // if vertex at ccw hasn't been inserted, and the ccw side
                        // hasn't introduced an exit on this vertex yet,
                        float falloffHitDistance;
                        // A code above 0 means the ray nudged 0.001 toward A ran clear or passed
                        // over 0.1 beyond the corner. A vertex is added where it ends, forming the
                        // shadow edge, and its triangle's last index is the arc vertex added
                        // below.
                        if ( CheckFalloffCCW && !hasInsertedArcVert && arcI > 0 && arcI < m_arcVerts.Count - 1 )
                        {
                            Vector3 checkFalloffPos = m_arcVerts[arcI] + ( 0.001f * vertOut );
                            int hitResult = FalloffRaycast( checkFalloffPos, losOrigin, fadeoutDist, out falloffHitDistance );
                            if ( hitResult > 0 )
                            {
                                VertCalculateAlpha( origin, ( checkFalloffPos - losOrigin ).normalized * falloffHitDistance, vertUv, cornerInnerDist, fadeoutDist );
                                Triangle( toA, m_vertList.Count - 1, m_vertList.Count );
                            }
                        }

                        // Index m_vertList.Count refers to the vertex added three lines below; any
                        // such forward index left without a vertex at the end is remapped to
                        // coneBVert.
                        Triangle( toA, m_vertList.Count, arcPrevCtr >= 0 ? arcPrevCtr : coneAVert + 3 );
                        toA = m_vertList.Count;

                        VertCalculateAlpha( origin, vert - origin, vertUv, cornerInnerDist, fadeoutDist );

                        // ccw now tells whether this vertex lies on the far circle.
                        ccw = hasInsertedArcVert;

                        // Mirror cast on the B side; its triangle joins the arc vertex, the
                        // falloff vertex and the next vertex added. ccw stays true only if the ray
                        // ran to full range, putting the falloff vertex on the far circle.
                        if ( CheckFalloffCW && !ccw && arcI > 0 && arcI < m_arcVerts.Count - 1 )
                        {
                            Vector3 checkFalloffPos = m_arcVerts[arcI] + ( 0.001f * -vertOut );
                            int hitResult = FalloffRaycast( checkFalloffPos, losOrigin, fadeoutDist, out falloffHitDistance );
                            if ( hitResult > 0 )
                            {
                                VertCalculateAlpha( origin, ( checkFalloffPos - losOrigin ).normalized * falloffHitDistance, vertUv, cornerInnerDist, fadeoutDist );
                                Triangle( m_vertList.Count - 2, m_vertList.Count - 1, m_vertList.Count );
                                ccw = hitResult == 2;
                            }
                        }

                        // The last vertex emitted is where the next smoothing angle is measured
                        // from.
                        arcPrevV = m_vertList.Count - 1;
                        lastArcUsedUvX = !lastArcUsedUvX;
                    }
                }


                // Fix up indices pointing to arc center vertices.
                for ( int triI = 0, triCount = m_triangleList.Count; triI < triCount; ++triI )
                    if ( m_triangleList[triI] == m_vertList.Count )
                        m_triangleList[triI] = coneBVert;

                // Connect the rest of the inner edge with the arc vertices.
                while ( arcPrevCtr != coneBVert + 2 )
                {
                    // Joins the remaining inner-arc vertices to toA; toB wraps to coneBVert + 2
                    // past arcEdgeV, which ends the loop once arcPrevCtr takes it.
                    Triangle( arcPrevCtr, toB, toA );
                    arcPrevCtr = toB;
                    toB += 2;
                    if ( toB >= arcEdgeV )
                        toB = coneBVert + 2;
                }

                // Closes the fan against the B strip's outer and corner offset vertices.
                Triangle( toA, coneBVert + 0, coneBVert + 2 );
            }
        }

        private void CheckLosTo( Vector3 point, Vector3 losOrigin, float angleA, float angleB, float characterFacing, float visionRange, float border )
        {
            Vector3 toPoint = point - losOrigin;
            // Points at or beyond visionRange are dropped.
            if ( toPoint.sqrMagnitude >= visionRange * visionRange )
                return;

            // Angle that border subtends at the point; border 0.1 at 1 unit gives about 5.7°.
            float angleOffset = Mathf.Atan( border / toPoint.magnitude ) * Mathf.Rad2Deg;

            float pointAngle = Mathf.Rad2Deg * Mathf.Atan2( toPoint.z, toPoint.x );
            // Yaw (clockwise from +z) becomes an atan2 angle (counterclockwise from +x) by
            // negating and adding 90; since angleA = -angleB, the first bound is edge B's angle
            // plus the offset and the second is edge A's minus it.
            if ( !Onyx.Math.IsAngleBetween( pointAngle, ( angleA - characterFacing + angleOffset ) + 90, ( angleB - characterFacing - angleOffset ) + 90 ) )
                return;

            Ray traceToPoint = new Ray( losOrigin, toPoint );

            RaycastHit hitInfo;
            // Stopping 0.01 short keeps the wall the point lies on from blocking its own corner.
            float traceLength = toPoint.magnitude - 0.01f;
            bool hitAWall = GameUtilities.Raycast( traceToPoint, out hitInfo, traceLength, BlockerLayers );
            if ( !hitAWall )
                AddArcVert( point );
        }

        /// <summary>
        /// Adds one arc vertex: at full range if clear, 0.05 along the ray if the hit distance is
        /// 0, or at the hit point.
        /// </summary>
        private void CheckLosNoTarget( Vector3 point, Vector3 losOrigin, float visionRange )
        {
            Vector3 toPoint = point - losOrigin;

            Ray traceToPoint = new Ray( losOrigin, toPoint );

            RaycastHit hitInfo;
            float traceLength = toPoint.magnitude;
            bool hitAWall = GameUtilities.Raycast( traceToPoint, out hitInfo, traceLength, BlockerLayers );
            if ( !hitAWall )
            {
                AddArcVert( traceToPoint.GetPoint( visionRange ) );
            }
            else if ( hitInfo.distance == 0f )
            {
                AddArcVert( traceToPoint.GetPoint( 0.05f ) );
            }
            else
            {
                AddArcVert( hitInfo.point );
            }
        }

        /// <summary>
        /// Returns 2 with hitDistance = visionRange when clear, 1 with the hit distance when the
        /// first hit lies over 0.1 beyond the target, and 0 with distance 0 when blocked before
        /// that.
        /// </summary>
        private int FalloffRaycast( Vector3 targetPoint, Vector3 losOrigin, float visionRange, out float hitDistance )
        {
            Vector3 toPoint = targetPoint - losOrigin;

            Ray traceToPoint = new Ray( losOrigin, toPoint );

            RaycastHit hitInfo;
            float toPointMagnitude = toPoint.magnitude;
            bool hitAWall = GameUtilities.Raycast( traceToPoint, out hitInfo, visionRange, BlockerLayers );
            if ( !hitAWall )
            {
                hitDistance = visionRange;
                return 2;
            }
            else if ( hitInfo.distance > toPointMagnitude + 0.1f )
            {
                hitDistance = hitInfo.distance;
                return 1;
            }
            else
            {
                hitDistance = 0f;
                return 0;
            }
        }

        /// <summary>
        /// With length 0 the ray spans origin to target; any other length casts that far in the
        /// same direction. On a miss hitPoint is the target itself.
        /// </summary>
        private bool RawRaycast( Vector3 target, Vector3 origin, out Vector3 hitPoint, float length = 0f )
        {
            Vector3 diff = target - origin;
            if ( length != 0f )
            {
                diff.Normalize();
                diff *= length;
            }
            Ray rayToB = new Ray( origin, diff );

            RaycastHit hitInfo;
            float diffMagnitude = diff.magnitude;
            if ( GameUtilities.Raycast( rayToB, out hitInfo, diffMagnitude, BlockerLayers ) )
            {
                hitPoint = hitInfo.point;
                return true;
            }
            else
            {
                hitPoint = target;
                return false;
            }
        }

        /// <summary>
        /// Rotating by angleADeg maps edge A to +z: a point at yaw a gives x = sin a cos a − cos a
        /// sin a = 0, z = 1, and one at yaw a+θ gives (sin θ, cos θ). The second loop undoes the
        /// rotation and translation.
        /// </summary>
        private void PostprocessArcVertices( Vector3 origin, float angleADeg, float visionRange )
        {
            float s = Mathf.Sin( angleADeg * Mathf.Deg2Rad );
            float c = Mathf.Cos( angleADeg * Mathf.Deg2Rad );

            float nA = Mathf.Sin( -angleADeg * Mathf.Deg2Rad );
            float nC = Mathf.Cos( -angleADeg * Mathf.Deg2Rad );

            for ( int aI = 0; aI < m_arcVerts.Count; ++aI )
            {
                m_arcVerts[aI] -= origin;
                Vector3 vec = m_arcVerts[aI];
                m_arcVerts[aI] = new Vector3( vec.x * c - vec.z * s, vec.y, vec.x * s + vec.z * c );
            }

            // For cones narrower than 180°, this orders points by increasing θ, from edge A toward
            // edge B.
            m_arcVerts.Sort( s_clockwiseComparison );

            for ( int aI = 0; aI < m_arcVerts.Count; ++aI )
            {
                Vector3 vec = m_arcVerts[aI];
                m_arcVerts[aI] = new Vector3( vec.x * nC - vec.z * nA, vec.y, vec.x * nA + vec.z * nC );
                m_arcVerts[aI] += origin;
            }
        }


        protected void VertCalculateAlpha( Vector3 origin, Vector3 localPosition, Vector2 uv, float midRadius, float visionRange )
        {
            float   fadeOutDist           = Mathf.Min( visionRange, FadeOutMaxDist );
            float   fadeoutMidDist       = Mathf.Min( midRadius  , fadeOutDist    );
            // Alpha is 1 up to midRadius, then falls linearly to 0 at the fade distance; midRadius
            // 0.75 and fade distance 5 give 0.5 at 2.875 units.
            float   alpha               = 1 - Mathf.Clamp01( ( localPosition.magnitude - fadeoutMidDist ) / ( fadeOutDist - fadeoutMidDist ) );

            VertSpecifyAlpha( origin, localPosition, uv, alpha );
        }

        protected void VertSpecifyAlpha( Vector3 origin, Vector3 localPosition, Vector2 uv, float alpha )
        {
            m_vertList.Add( origin + localPosition );
            m_uvList.Add( uv );
            // The vertex alpha is the current color's alpha times the given alpha.
            m_colorList.Add( new Color( m_currentColor.r, m_currentColor.g, m_currentColor.b, m_currentColor.a * alpha ) );
        }

        private static readonly System.Comparison<Vector3> s_clockwiseComparison = new System.Comparison<Vector3>( CompareCW );

        /// <summary>
        /// Points with z &gt; 0 sort before those with z ≤ 0; within a half, unit vectors at θ1 and
        /// θ2 from +z give sin(θ1 − θ2), positive when a lies clockwise of b.
        /// </summary>
        private static int CompareCW( Vector3 a, Vector3 b )
        {
            // The sign of a dot perp b will tell what the orientation of the ab segment is
            // (Orientation: B is on the left side of A). Return a value accordingly.
            // Note that because of floating point errors, we can't just return this dot product.

            if ( a.z <= 0 && b.z > 0 ) return 1;
            if ( b.z <= 0 && a.z > 0 ) return -1;
            if ( a.x == 0 && b.x == 0 ) return System.Math.Sign( b.z - a.z );

            return System.Math.Sign( a.x * b.z - b.x * a.z );
        }

        /// <summary>
        /// Drops a point within 0.01 units (0.0001 squared) of one already stored, using a linear
        /// scan.
        /// </summary>
        private void AddArcVert( Vector3 vert )
        {
            for ( int avI = 0; avI < m_arcVerts.Count; ++avI )
                if ( ( m_arcVerts[avI] - vert ).sqrMagnitude < 0.0001f )
                    return;

            m_arcVerts.Add( vert );
        }

        private bool GetEdgePlaneIntersection( Vector3 a, Vector3 b, Plane plane, out Vector3 hitPoint )
        {
            float enter;

            Vector3 diff = b - a;
            Ray ab = new Ray( a, diff );

            // Plane.Raycast fails for a parallel ray or a plane behind a; with the ray's
            // normalized direction, enter² < |b − a|² keeps only hits before b.
            if ( plane.Raycast( ab, out enter ) && enter * enter < diff.sqrMagnitude )
            {
                hitPoint = ab.GetPoint( enter );
                return true;
            }

            hitPoint = Vector3.zero;
            return false;
        }
    }
}
