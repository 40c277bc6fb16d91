/*
 * Replaces a Unity Cloth component with a CPU Verlet simulation on a skinned mesh. Setup runs
 * once: it turns capsule colliders into end-sphere pairs and matches mesh vertices to cloth
 * particles by rounded position. It also compacts the bones in use, seeds particles at their
 * skinned positions and builds distance constraints from the triangles. Finally it swaps the
 * skinned renderer for a MeshRenderer and MeshFilter. Each update then skins vertices on the CPU
 * and applies gravity. It integrates positions, moves colliders to their current world poses and
 * relaxes constraints, tethers and collisions. The result is written back into the mesh.
 * Simulation runs in world space, and the update steps rely on arrays that only Setup fills.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Onyx;
using Math = System.Math;

namespace Game
{
    public class VerletCloth : OnyxBehavior
    {
        /// <summary>
        /// Set on the first Setup call. Later calls return early, and gizmo drawing waits for it.
        /// </summary>
        private bool m_setup;
        /// <summary>
        /// Static, so shared by every instance. Applied along world Y as an acceleration each step.
        /// </summary>
        public static float ms_gravity = -10f;

        /// <summary>
        /// Sizes each particle's constraint array in Setup and caps how many constraints a particle
        /// may own.
        /// </summary>
        public static int MAX_CONSTRAINTS = 10;
        /// <summary>
        /// Number of relaxation passes per simulation step.
        /// </summary>
        public static int ITERATION_COUNT = 5;

        // used to calc mesh vert -> particle correspondance
        private static int FLOAT_ACCURACY = 2;
        
        // post load
        private VerletParticle[] m_particles;
        /// <summary>
        /// Bind-pose mesh vertices that ProcessBones skins each step.
        /// </summary>
        private Vector3[] m_vertices;
        /// <summary>
        /// World-space skinned vertex positions: particle start points in Setup, and tether anchors
        /// afterwards.
        /// </summary>
        private Vector3[] m_skinnedVertices;
        /// <summary>
        /// Local-space positions uploaded to the mesh by ApplyToMesh.
        /// </summary>
        private Vector3[] m_vertexBuffer;
        /// <summary>
        /// Particle index to the first mesh vertex matched to it; used to find each particle's
        /// skinned anchor.
        /// </summary>
        private int[] m_particlesToVertices;
        /// <summary>
        /// Mesh vertex index to particle index. Vertices sharing a position, such as seam
        /// duplicates, share one particle and so move together.
        /// </summary>
        private int[] m_verticesToParticles;
        private MeshFilter m_meshFilter;
        /// <summary>
        /// Scales the implicit velocity (current minus previous position) each step, so motion
        /// decays without forces.
        /// </summary>
        private float m_dampFactor = 0.95f;
        
        /// <summary>
        /// The particle stores no velocity; it comes from the current and previous positions.
        /// m_maxDistance tethers the particle to its skinned vertex, and 0 pins it there.
        /// </summary>
        private class VerletParticle
        {
            public Vector3 m_currentPosition;
            public Vector3 m_previousPosition;
            public Vector3 m_force;
            public float m_maxDistance;
            /// <summary>
            /// Fixed-capacity array; only the first m_constraintCount entries are valid.
            /// </summary>
            public VerletParticleConstraint[] m_constraints;
            public int m_constraintCount;
        }
        
        /// <summary>
        /// A distance constraint owned by one particle toward another, with the length measured at
        /// Setup.
        /// </summary>
        private class VerletParticleConstraint
        {
            public float m_restLength;
            public int m_otherParticleIndex;
        }
        
        /// <summary>
        /// r2 caches r*r so PointInSphere can compare squared distances without a square root.
        /// </summary>
        private class Sphere
        {
            public Vector3 p;
            public float r;
            public float r2;
            public SphereCollider t;
        }
        
        /// <summary>
        /// When single is true, only a is used as a sphere. Otherwise a capsule runs from a.p to
        /// b.p, with d as the segment vector and d2 as its squared length. t is the source collider
        /// that UpdateColliders reads each step.
        /// </summary>
        private class SphereColliderPair
        {
            public bool single;
            public Sphere a;
            public Sphere b;
            public Vector3 d;
            public float d2;
            public CapsuleCollider t;
        }
        
        /// <summary>
        /// Array copy of the list, filled at the end of the collider loop in Setup.
        /// </summary>
        private SphereColliderPair[] m_sphereColliders;
        private List< SphereColliderPair > m_sphereCollidersList = new List< SphereColliderPair >();
        
        /// <summary>
        /// Uses unscaled time, so the cloth keeps moving regardless of Time.timeScale.
        /// </summary>
        protected override void OnyxUpdate()
        {

            UpdateInternal( Time.unscaledDeltaTime );
            base.OnyxUpdate();
        }
        
        void UpdateInternal( float dt )
        {
            // Clamps long frames: a 0.1 s frame is simulated as 0.02 s, which keeps dt squared and
            // the per-step movement small.
            if ( dt > 0.02f )
                dt = 0.02f;
            
            // A zero dt skips the simulation, which also avoids the division by dT in
            // ProcessVerlet. The mesh is still refreshed. Skinning runs first so tethers use this
            // frame's pose, and colliders move before constraints so collisions use current
            // positions.
            if ( dt != 0f ) {
                ProcessBones();
                AccumulateForces( dt );
                ProcessVerlet( dt );
                UpdateColliders();
                SatisfyConstraints();
            }
            ApplyToMesh();
        }

        public void Setup( Cloth clothComponent, CapsuleCollider[] capsuleColliders ) {
            if ( m_setup ) {
                return;
            }
            m_setup = true;
            // The Unity cloth is disabled before its vertices and coefficients are read below;
            // both are destroyed at the end.
            clothComponent.enabled = false;
            var skinnedMesh = GetComponent<SkinnedMeshRenderer>();
            var mesh = skinnedMesh.sharedMesh;

            for ( int j = 0; j < capsuleColliders.Length; j++ ) {
                if ( capsuleColliders[ j ] == null ) {
                    continue;
                }
                
                Vector3 a;
                Vector3 b;
                var ownerPos = capsuleColliders[ j ].center;
                var ownerRadius = capsuleColliders[ j ].radius;
                // Half the length of the capsule's straight section. Height 2 and radius 0.5 give
                // 0.5, so the end-sphere centres sit at center ± 0.5 along the axis. Direction 0
                // is X, 1 is Y and anything else is Z.
                var capsuleHeight = ( capsuleColliders[ j ].height - ownerRadius * 2.0f ) / 2.0f;
                if ( capsuleColliders[ j ].direction == 0 ) {
                    var right = new Vector3( ms_right.x * capsuleHeight, ms_right.y * capsuleHeight, ms_right.z * capsuleHeight );
                    a = new Vector3( ownerPos.x - right.x, ownerPos.y - right.y, ownerPos.z - right.z );
                    b = new Vector3( ownerPos.x + right.x, ownerPos.y + right.y, ownerPos.z + right.z );
                    
                }
                else if ( capsuleColliders[ j ].direction == 1 ) {
                    var up = new Vector3( ms_up.x * capsuleHeight, ms_up.y * capsuleHeight, ms_up.z * capsuleHeight );
                    a = new Vector3( ownerPos.x - up.x, ownerPos.y - up.y, ownerPos.z - up.z );
                    b = new Vector3( ownerPos.x + up.x, ownerPos.y + up.y, ownerPos.z + up.z );
                }
                else {
                    var forward = new Vector3( ms_forward.x * capsuleHeight, ms_forward.y * capsuleHeight, ms_forward.z * capsuleHeight );
                    a = new Vector3( ownerPos.x - forward.x, ownerPos.y - forward.y, ownerPos.z - forward.z );
                    b = new Vector3( ownerPos.x + forward.x, ownerPos.y + forward.y, ownerPos.z + forward.z );
                }
                var pair = new SphereColliderPair ();
                
                // A capsule no taller than its diameter is treated as a single sphere. Positions
                // stored here are collider-local; UpdateColliders overwrites them with world
                // positions before any collision test.
                if ( capsuleColliders[ j ].height <= ownerRadius * 2f ) {
                    pair.a = new Sphere();
                    pair.a.p = capsuleColliders[ j ].center;
                    pair.a.r = capsuleColliders[ j ].radius;
                    pair.a.t = null;
                    pair.a.r2 = pair.a.r * pair.a.r;
                    pair.single = true;
                }
                else {
                    
                    
                    pair.a = new Sphere();
                    pair.a.p = a;
                    pair.a.r = ownerRadius;
                    pair.a.t = null;
                    pair.a.r2 = pair.a.r * pair.a.r;
                    
                    pair.b = new Sphere();
                    pair.b.p = b;
                    pair.b.r = ownerRadius;
                    pair.b.t = null;
                    pair.b.r2 = pair.b.r * pair.b.r;
                    
                    // d and d2 are used by PointInCapsule to project points onto the segment a to
                    // b.
                    pair.d = pair.b.p - pair.a.p;
                    pair.d2 = pair.d.sqrMagnitude;
                    pair.single = false;

                }
                // Kept so UpdateColliders can rebuild the spheres from the live collider every
                // step.
                pair.t = capsuleColliders[ j ];
                
                m_sphereCollidersList.Add( pair );
            }
            
            m_sphereColliders = m_sphereCollidersList.ToArray();
            
            var particlePositions = clothComponent.vertices;
            m_vertices = mesh.vertices;
            m_vertexBuffer = new Vector3[ m_vertices.Length ];
            m_skinnedVertices = new Vector3[ m_vertices.Length ];
            
            // Divides out the object's world scale. With lossyScale 2, a cloth vertex at (1, 0, 0)
            // becomes (0.5, 0, 0).
            var objectToParticle = UnityEngine.Matrix4x4.Scale( transform.lossyScale ).inverse;
            if ( skinnedMesh.rootBone ) {
                // Only logs; Setup continues either way.
                Debug.LogError( "Please remove root bone from skinned mesh renderer " + skinnedMesh.name );
            }

            // cloth particles in cloth space
            for ( int i = 0; i < particlePositions.Length; i++ ) {
                // Components are rounded to FLOAT_ACCURACY decimals, so 0.123 becomes 0.12.
                // Rounded positions can then act as exact dictionary keys for rounded mesh
                // vertices.
                particlePositions[i] = objectToParticle.MultiplyPoint( particlePositions[ i ] );
                particlePositions[ i ].x = (float)Math.Round( particlePositions[ i ].x, FLOAT_ACCURACY );
                particlePositions[ i ].y = (float)Math.Round( particlePositions[ i ].y, FLOAT_ACCURACY );
                particlePositions[ i ].z = (float)Math.Round( particlePositions[ i ].z, FLOAT_ACCURACY );
            }

            // Maps a rounded particle position to the particle index recorded for it.
            var ppDict = new Dictionary< Vector3, int >(particlePositions.Length);
            m_particlesToVertices = new int[ particlePositions.Length ];
            // mesh vertices -> particles
            for ( int i = 0; i < m_vertices.Length; i++ ) {
                // locate closest point
                var shortestDist = float.MaxValue;
                // Brute-force nearest particle, costing vertices times particles. The strict
                // comparison keeps the lowest index on ties. Rounded particles are compared with
                // unrounded vertices here.
                var closestIndex = 0;
                for ( int j = 0; j < particlePositions.Length; j++ ) {
                    var x = particlePositions[ j ].x - m_vertices[ i ].x;
                    var y = particlePositions[ j ].y - m_vertices[ i ].y;
                    var z = particlePositions[ j ].z - m_vertices[ i ].z;
                    
                    var dist = x*x + y*y + z*z;
                    if ( dist < shortestDist ) {
                        shortestDist = dist;
                        closestIndex = j;
                    }
                }
                

                // Only the first vertex that picks a given particle position is recorded. A
                // particle that no vertex picks keeps the default vertex index 0.
                if ( !ppDict.ContainsKey(particlePositions[closestIndex]) ) {
                    ppDict.Add( particlePositions[ closestIndex ], closestIndex );
                    m_particlesToVertices[ closestIndex ] = i;
                }
            }


            // do opposite mapping, particles merge points -> mesh vertices
            var anyNeg = false;
            // Reverse lookup by exact key on the rounded vertex. A vertex whose rounded position
            // matches no recorded key keeps particle 0 and triggers the error log.
            m_verticesToParticles = new int[ m_vertices.Length ];
            for ( int i = 0; i < m_vertices.Length; i++ ) {
                var v = new Vector3 ((float)Math.Round(m_vertices[ i ].x, FLOAT_ACCURACY), (float)Math.Round(m_vertices[ i ].y, FLOAT_ACCURACY), (float)Math.Round(m_vertices[ i ].z, FLOAT_ACCURACY) );
                var output = 0;
                if ( ppDict.TryGetValue( v, out output ) ) {
                    m_verticesToParticles[ i ] = output;
                }else {
                    anyNeg = true;
                }
            }
            if ( anyNeg ) {
                Debug.LogError( "No Vertex Found. Could mean cloth mismatch in paperdoll." );
            }
            
            // build bone data
            m_boneWeights = skinnedMesh.sharedMesh.boneWeights;
            // Collects every bone index referenced in any weight slot, including slots of zero
            // weight. Each one gets a compact slot in first-seen order. For weights naming bones 7
            // then 3, m_boneLookup becomes {7:0, 3:1} and m_boneIndexList becomes [7, 3].
            // List.Contains makes this a linear scan per slot.
            var usedBones = new List< int >();
            for ( int i = 0; i < m_boneWeights.Length; i++ )
            {
                if (!usedBones.Contains(m_boneWeights[i].boneIndex0)) {
                    m_boneLookup.Add(m_boneWeights[i].boneIndex0, usedBones.Count);
                    usedBones.Add(m_boneWeights[i].boneIndex0);
                }
                if (!usedBones.Contains(m_boneWeights[i].boneIndex1))
                {
                    m_boneLookup.Add(m_boneWeights[i].boneIndex1, usedBones.Count);
                    usedBones.Add(m_boneWeights[i].boneIndex1);
                }
                if (!usedBones.Contains(m_boneWeights[i].boneIndex2))
                {
                    m_boneLookup.Add(m_boneWeights[i].boneIndex2, usedBones.Count);
                    usedBones.Add(m_boneWeights[i].boneIndex2);
                }
                if (!usedBones.Contains(m_boneWeights[i].boneIndex3))
                {
                    m_boneLookup.Add(m_boneWeights[i].boneIndex3, usedBones.Count);
                    usedBones.Add(m_boneWeights[i].boneIndex3);
                }
            }
            m_boneIndexList = usedBones.ToArray ();
            m_boneTransforms = new Matrix4x4[ usedBones.Count ];
            m_bones = skinnedMesh.bones;
            m_bindPoses = skinnedMesh.sharedMesh.bindposes;
            // Fills m_skinnedVertices now, so the particles below can start at the skinned world
            // pose.
            ProcessBones();
            
            var particleCount = particlePositions.Length;
            m_particles = new VerletParticle[ particleCount ];
            
            var coeff = clothComponent.coefficients;
            
            // build particles list
            for ( int i = 0; i < particleCount; i++ ) {
                m_particles[ i ] = new VerletParticle();
                // Previous equals current, so each particle starts with zero velocity. Its max
                // distance comes from the cloth coefficient at the same particle index.
                m_particles[ i ].m_currentPosition = m_skinnedVertices[ m_particlesToVertices[ i ] ];
                m_particles[ i ].m_previousPosition = m_particles[ i ].m_currentPosition;
                m_particles[ i ].m_maxDistance = coeff[ i ].maxDistance;
                m_particles[ i ].m_force = Vector3.zero;
                // Fixed at MAX_CONSTRAINTS slots; edges beyond that for this particle are dropped
                // in the loop below.
                m_particles[ i ].m_constraints = new VerletParticleConstraint[ MAX_CONSTRAINTS ];
                m_particles[ i ].m_constraintCount = 0;
            }
            
            var totalConstraint = 0;
            var tris = mesh.triangles;
            
            // build mesh tri constraints
            for ( int i = 0; i < tris.Length; i+=3 ) {
                // Each triangle offers the edges t0-t1, t0-t2 and t1-t2, each owned by its first
                // particle. An edge is skipped when the owner is full, both ends have max distance
                // 0, both ends are the same particle, or the length is not above float.Epsilon. An
                // edge shared by two triangles can be added more than once.
                var t0 = m_verticesToParticles[ tris[ i ] ];
                var t1 = m_verticesToParticles[ tris[ i+1 ] ];
                var t2 = m_verticesToParticles[ tris[ i+2 ] ];
                
                if ( m_particles[ t0 ].m_constraintCount < MAX_CONSTRAINTS ) {
                    if ( m_particles[ t0 ].m_maxDistance != 0 || m_particles[ t1 ].m_maxDistance != 0 ) {
                        if ( t0 != t1 ) {
                            
                            // Rest length is the distance between the skinned start positions.
                            var dist1 = Vector3.Distance( m_particles[ t0 ].m_currentPosition, m_particles[ t1 ].m_currentPosition );
                            if ( dist1 > float.Epsilon ) {
                                var curIndex = m_particles[ t0 ].m_constraintCount;
                                m_particles[ t0 ].m_constraints[ curIndex ] = new VerletParticleConstraint ();
                                m_particles[ t0 ].m_constraints[ curIndex ].m_otherParticleIndex = t1;
                                m_particles[ t0 ].m_constraints[ curIndex ].m_restLength = dist1;
                                m_particles[ t0 ].m_constraintCount += 1;
                                totalConstraint++;
                            }
                        }
                    }
                }
                if ( m_particles[ t0 ].m_constraintCount < MAX_CONSTRAINTS ) {
                    if ( m_particles[ t0 ].m_maxDistance != 0 || m_particles[ t2 ].m_maxDistance != 0 ) {
                        if ( t0 != t2 ) {
                            
                            var dist2 = Vector3.Distance( m_particles[ t0 ].m_currentPosition, m_particles[ t2 ].m_currentPosition );
                            if ( dist2 > float.Epsilon ) {
                                var curIndex = m_particles[ t0 ].m_constraintCount;
                                m_particles[ t0 ].m_constraints[ curIndex ] = new VerletParticleConstraint ();
                                m_particles[ t0 ].m_constraints[ curIndex ].m_otherParticleIndex = t2;
                                m_particles[ t0 ].m_constraints[ curIndex ].m_restLength = dist2;
                                m_particles[ t0 ].m_constraintCount += 1;
                                totalConstraint++;
                            }
                        }
                    }
                }
                
                if ( m_particles[ t1 ].m_constraintCount < MAX_CONSTRAINTS ) {
                    if ( m_particles[ t1 ].m_maxDistance != 0 || m_particles[ t2 ].m_maxDistance != 0 ) {
                        if ( t1 != t2 ) {
                            
                            var dist3 = Vector3.Distance( m_particles[ t1 ].m_currentPosition, m_particles[ t2 ].m_currentPosition );
                            if ( dist3 > float.Epsilon ) {
                                var curIndex = m_particles[ t1 ].m_constraintCount;
                                m_particles[ t1 ].m_constraints[ curIndex ] = new VerletParticleConstraint ();
                                m_particles[ t1 ].m_constraints[ curIndex ].m_otherParticleIndex = t2;
                                m_particles[ t1 ].m_constraints[ curIndex ].m_restLength = dist3;
                                m_particles[ t1 ].m_constraintCount++;
                                totalConstraint++;
                            }
                        }
                    }
                }
            }

            // Copies the shared mesh, so writing vertices each step leaves the original asset
            // untouched.
            var newMesh = Mesh.Instantiate(skinnedMesh.sharedMesh);

            // Disable skinned mesh and add mesh filiter
            skinnedMesh.enabled = false;
            var renderer = gameObject.AddComponent<MeshRenderer>();
            // The new renderer takes the skinned renderer's materials; light probes are turned
            // off.
            renderer.sharedMaterials = skinnedMesh.sharedMaterials;
            MaterialCache.Invalidate( renderer );
            renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            m_meshFilter = gameObject.AddComponent<MeshFilter>();
            m_meshFilter.mesh = newMesh;
            
            // remove cloth
            ResourceManager.DestroyComponent( clothComponent );
            // Removed once its data has been copied. ProcessBones keeps using the stored bone
            // transforms and bind poses, not the renderer.
            ResourceManager.DestroyComponent( skinnedMesh );
            // A WindZoneReacter on the same object is removed as well, if present.
            WindZoneReacter w = GetComponent< WindZoneReacter >();
            if ( w != null) {
                ResourceManager.DestroyComponent( w );
            }
        }
        
        // vert skinning info
        private UnityEngine.Matrix4x4[] m_boneTransforms;
        private Transform[] m_bones;
        private Matrix4x4[] m_bindPoses;
        /// <summary>
        /// Scratch matrix, fully overwritten for each vertex.
        /// </summary>
        private UnityEngine.Matrix4x4 m_vertexMatrix = new UnityEngine.Matrix4x4();
        private BoneWeight[] m_boneWeights;
        /// <summary>
        /// Original bone index to compact slot in m_boneTransforms.
        /// </summary>
        private Dictionary<int, int> m_boneLookup = new Dictionary<int, int>();
        private int[] m_boneIndexList;
        
        /// <summary>
        /// Overwrites every particle's force with gravity each step, so forces never accumulate
        /// across steps. The wind term is zero.
        /// </summary>
        private void AccumulateForces( float dT ) {
            
            var gravity_force = Vector3.up * ms_gravity;
            var particle_wind_force = Vector3.zero;
            
            for ( int i = 0; i < m_particles.Length; i++ ) {
                m_particles[ i ].m_force = gravity_force + particle_wind_force;
            }
        }
        
        /// <summary>
        /// Position-Verlet update with unit mass: next = current + 0.95 × (current − previous) +
        /// force × dT². Speed is then capped at 15 units per second. With dT 0.02 and a 0.5 step
        /// (speed 25), the step shrinks to 0.3. A zero step stays zero because its normalized
        /// vector is zero.
        /// </summary>
        private void ProcessVerlet( float dT ) {
            var dt2 = dT * dT;
            
            for ( int i = 0; i < m_particles.Length; i++ ) {
                // Verlet integration
                
                var temp = m_particles[ i ].m_currentPosition;
                var posDif = m_particles[ i ].m_currentPosition - m_particles[ i ].m_previousPosition;
                temp += m_dampFactor * posDif;
                temp += m_particles[ i ].m_force * dt2;
                
                m_particles[ i ].m_previousPosition = m_particles[ i ].m_currentPosition;
                
                // cap max velocity
                var delta = temp - m_particles[ i ].m_previousPosition;
                var mag = Mathf.Min( 15f, delta.magnitude / dT );
                delta = delta.normalized * ( mag*dT );
                
                m_particles[ i ].m_currentPosition = m_particles[ i ].m_previousPosition + delta;
            }
        }
        
        /// <summary>
        /// Moves collider spheres to world space from the live colliders each step, so collisions
        /// follow animated bones. A missing or destroyed collider tests false and falls through to
        /// the per-sphere branch.
        /// </summary>
        private void UpdateColliders() {
            for ( int i = 0; i < m_sphereColliders.Length; i++ ) {
                if ( m_sphereColliders[ i ].t ) {
                    if ( m_sphereColliders[ i ].single ) {
                        m_sphereColliders[ i ].a.p = m_sphereColliders[ i ].t.transform.TransformPoint( m_sphereColliders[ i ].t.center ) ;
                    }
                    else {

                        Vector3 a;
                        Vector3 b;

                            var ownerPos = m_sphereColliders[ i ].t.center;
                            var ownerRadius = m_sphereColliders[ i ].t.radius;
                            // Same half-segment and axis computation as in Setup, redone each step
                            // in case the collider's shape changed.
                            var capsuleHeight = ( m_sphereColliders[ i ].t.height - ownerRadius*2.0f ) / 2.0f;
                            if ( m_sphereColliders[ i ].t.direction == 0 ) {
                                var right = new Vector3( ms_right.x * capsuleHeight, ms_right.y * capsuleHeight, ms_right.z * capsuleHeight );
                                a = new Vector3( ownerPos.x - right.x, ownerPos.y - right.y, ownerPos.z - right.z );
                                b = new Vector3( ownerPos.x + right.x, ownerPos.y + right.y, ownerPos.z + right.z );

                            }
                            else if ( m_sphereColliders[ i ].t.direction == 1 ) {
                                var up = new Vector3( ms_up.x * capsuleHeight, ms_up.y * capsuleHeight, ms_up.z * capsuleHeight );
                                a = new Vector3( ownerPos.x - up.x, ownerPos.y - up.y, ownerPos.z - up.z );
                                b = new Vector3( ownerPos.x + up.x, ownerPos.y + up.y, ownerPos.z + up.z );
                            }
                            else {
                                var forward = new Vector3( ms_forward.x * capsuleHeight, ms_forward.y * capsuleHeight, ms_forward.z * capsuleHeight );
                                a = new Vector3( ownerPos.x - forward.x, ownerPos.y - forward.y, ownerPos.z - forward.z );
                                b = new Vector3( ownerPos.x + forward.x, ownerPos.y + forward.y, ownerPos.z + forward.z );
                            }

                        m_sphereColliders[ i ].a.p = m_sphereColliders[ i ].t.transform.TransformPoint( a );
                        m_sphereColliders[ i ].b.p = m_sphereColliders[ i ].t.transform.TransformPoint( b );
                        m_sphereColliders[ i ].d = m_sphereColliders[ i ].b.p - m_sphereColliders[ i ].a.p;
                        m_sphereColliders[ i ].d2 = m_sphereColliders[ i ].d.sqrMagnitude;
                        
                    }
                }else if ( m_sphereColliders[ i ].a.t ) {
                    m_sphereColliders[ i ].a.p = m_sphereColliders[ i ].a.t.transform.TransformPoint( m_sphereColliders[ i ].a.t.center );
                    if ( !m_sphereColliders[ i ].single ) {
                        m_sphereColliders[ i ].b.p = m_sphereColliders[ i ].b.t.transform.TransformPoint( m_sphereColliders[ i ].b.t.center );
                    }
                }
            }
        }
        
        /// <summary>
        /// Gauss-Seidel relaxation: each particle's update is seen at once by the particles after
        /// it in the same pass. Within a pass, each particle applies its constraints, then its
        /// tether, then collider push-out, so it ends its own turn outside the colliders.
        /// </summary>
        private void SatisfyConstraints() {
            // relax constraints
            for ( int iteration = 0; iteration < ITERATION_COUNT; iteration++ ) {
                for ( int i = 0; i < m_particles.Length; i++ ) {
                    
                    // constraints
                    for ( int j = 0; j < m_particles[ i ].m_constraintCount; j++ ) {
                        var delta = m_particles[ i ].m_currentPosition - m_particles[ m_particles[ i ].m_constraints[ j ].m_otherParticleIndex ].m_currentPosition;
                        
                        var deltaLength = delta.magnitude;
                        // Fraction of the current length that is surplus. With rest length 1 and
                        // current length 1.2, diff is 0.2/1.2. Halving that moves each end 0.1
                        // along the line, restoring length 1.
                        var diff = ( deltaLength - m_particles[ i ].m_constraints[ j ].m_restLength ) / deltaLength;
                        
                        delta *= 0.5f * diff;
                        
                        m_particles[ i ].m_currentPosition = m_particles[ i ].m_currentPosition - delta;
                        m_particles[ m_particles[ i ].m_constraints[ j ].m_otherParticleIndex ].m_currentPosition = m_particles[ m_particles[ i ].m_constraints[ j ].m_otherParticleIndex ].m_currentPosition + delta;
                    }
                    
                    // restrict to skinned pos
                    var rest = m_particles[ i ].m_currentPosition - m_skinnedVertices[ m_particlesToVertices[ i ] ];
                    var dist = rest.magnitude;
                    if ( dist > m_particles[ i ].m_maxDistance ) {
                        m_particles[ i ].m_currentPosition = m_skinnedVertices[ m_particlesToVertices[ i ] ] + rest.normalized * m_particles[ i ].m_maxDistance;
                    }
                    
                    // colliders
                    for ( int j = 0; j < m_sphereColliders.Length; j++ ) {
                        Vector3 hit;
                        // Spheres and capsules each return a surface point when the particle is
                        // inside, and the particle jumps there.
                        if ( m_sphereColliders[ j ].single ) {
                            if ( PointInSphere( m_sphereColliders[ j ].a, m_particles[ i ].m_currentPosition, out hit ) ) {
                                m_particles[ i ].m_currentPosition = hit;
                            }
                        }
                        else {
                            if ( PointInCapsule( m_sphereColliders[ j ], m_particles[ i ].m_currentPosition, out hit ) ) {
                                m_particles[ i ].m_currentPosition = hit;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Linear blend skinning. Each used bone's matrix is blended entry by entry over the 16
        /// Matrix4x4 elements using the vertex's four weights. The blended matrix maps the
        /// bind-pose vertex to world space.
        /// </summary>
        private void ProcessBones() {
            // first calculate combined weights
            for ( int i = 0; i < m_boneIndexList.Length; i++ ) {
                m_boneTransforms[ i ] = m_bones[ m_boneIndexList[ i ] ].localToWorldMatrix * m_bindPoses[ m_boneIndexList[ i ] ];
            }
            
            for ( int i = 0; i < m_vertices.Length; i++ )
            {
                // A vertex with any bone index missing from the lookup is skipped and keeps its
                // previous skinned position.
                if ( !m_boneLookup.TryGetValue(m_boneWeights[i].boneIndex0, out var b0) )
                {
                    continue;
                }
                if ( !m_boneLookup.TryGetValue(m_boneWeights[i].boneIndex1, out var b1) )
                {
                    continue;
                }
                if ( !m_boneLookup.TryGetValue(m_boneWeights[i].boneIndex2, out var b2) )
                {
                    continue;
                }
                if ( !m_boneLookup.TryGetValue(m_boneWeights[i].boneIndex3, out var b3) )
                {
                    continue;
                }
                

                for ( int j = 0; j < 16; j++ ) {
                    m_vertexMatrix[ j ] =
                        m_boneTransforms[ b0 ][ j ] * m_boneWeights[ i ].weight0 +
                        m_boneTransforms[ b1 ][ j ] * m_boneWeights[ i ].weight1 +
                        m_boneTransforms[ b2 ][ j ] * m_boneWeights[ i ].weight2 +
                        m_boneTransforms[ b3 ][ j ] * m_boneWeights[ i ].weight3;
                }
                
                m_skinnedVertices[ i ] = m_vertexMatrix.MultiplyPoint3x4( m_vertices[ i ] );
            }
        }
        
        private void ApplyToMesh() {
            // Particles are in world space; this converts them back to the object's local space
            // for the mesh.
            var mat = transform.worldToLocalMatrix;
            for ( int i = 0; i < m_vertexBuffer.Length; i++ ) {
                // Each vertex takes its particle's position, so vertices sharing a particle land
                // on the same point.
                m_vertexBuffer[ i ] = mat.MultiplyPoint3x4( m_particles[ m_verticesToParticles[ i ] ].m_currentPosition );
            }
            m_meshFilter.mesh.vertices = m_vertexBuffer;
            // Normals and bounds are rebuilt after the vertices move, so lighting and culling
            // follow the cloth.
            m_meshFilter.mesh.RecalculateNormals();
            m_meshFilter.mesh.RecalculateBounds();
        }

        // Debug
        private void OnDrawGizmos() {
            // The simulation arrays are null until Setup runs.
            if ( !m_setup ) {
                return;
            }
            RenderSimulation();
            RenderColliders();
        }
        
        private void RenderSimulation() {
            RenderParticles();
            RenderContraints();
        }
        
        private void RenderParticles() {
            Gizmos.color = Color.black;
            // Each particle is drawn as a black cube 0.04 on a side.
            Vector3 huh = new Vector3(0.04f, 0.04f, 0.04f);
            for ( int i = 0; i < m_particles.Length; i++ ) {
                Gizmos.DrawCube( m_particles[ i ].m_currentPosition, huh );
            }
        }
        
        private void RenderContraints() {
            Gizmos.color = Color.red;
            for ( int i = 0; i < m_particles.Length; i++ ) {
                for ( int j = 0; j < m_particles[ i ].m_constraintCount; j++ ) {
                    // One red line per stored constraint, from the owning particle to its partner.
                    Gizmos.DrawLine( m_particles[ i ].m_currentPosition, m_particles[ m_particles[ i ].m_constraints[ j ].m_otherParticleIndex ].m_currentPosition );
                }
            }
        }
        
        private void RenderColliders() {
            Gizmos.color = Color.green;
            for ( int i = 0; i < m_sphereColliders.Length; i++  ) {
                // A capsule is shown only as its two end spheres.
                Gizmos.DrawWireSphere( m_sphereColliders[ i ].a.p, m_sphereColliders[ i ].a.r  );
                if ( !m_sphereColliders[ i ].single ) {
                    Gizmos.DrawWireSphere( m_sphereColliders[ i ].b.p, m_sphereColliders[ i ].b.r  );
                }
            }
        }

        /// <summary>
        /// Shared static vectors used by the collider axis math and for miss results.
        /// </summary>
        private static Vector3 ms_zero = Vector3.zero;
        private static Vector3 ms_right = Vector3.right;
        private static Vector3 ms_up = Vector3.up;
        private static Vector3 ms_forward = Vector3.forward;
        
        /// <summary>
        /// When the point is strictly inside, it is pushed out along the centre-to-point direction
        /// onto the surface. With centre at the origin and radius 1, the point (0.5, 0, 0) maps to
        /// (1, 0, 0). A point exactly at the centre normalizes to zero, so the hit is the centre
        /// itself.
        /// </summary>
        private bool PointInSphere( Sphere collider, Vector3 point, out Vector3 hitPoint ) {
            var nc = new Vector3( point.x - collider.p.x, point.y - collider.p.y, point.z - collider.p.z );
            if ( nc.sqrMagnitude < collider.r2 ) {
                hitPoint = collider.p + ( nc.normalized * collider.r );
                return true;
            }
            hitPoint = ms_zero;
            return false;
        }
        
        /// <summary>
        /// Projects the point onto the segment a to b. Dividing lineProj by d2 gives a position t
        /// along it, where 0 is at a and 1 is at b.
        /// </summary>
        private bool PointInCapsule( SphereColliderPair capsule, Vector3 point, out Vector3 hitPoint ) {
            var v0 = new Vector3( point.x - capsule.a.p.x, point.y - capsule.a.p.y, point.z - capsule.a.p.z );
            var lineProj = Vector3.Dot( capsule.d, v0 );
            // Beyond either end, only the end spheres are tested, sphere a first.
            if ( lineProj < 0 || lineProj > capsule.d2 ) {
                // check spheres
                if ( PointInSphere( capsule.a, point, out hitPoint ) || PointInSphere( capsule.b, point, out hitPoint ) ) {
                    return true;
                }
                hitPoint = ms_zero;
                return false;
            }
            
            var v = capsule.d * ( lineProj / capsule.d2 );
            var diff = v0 - v;
            var diffMagnitude = diff.magnitude;
            // With a at (0, 0, 0), b at (0, 2, 0) and radius 0.5, the point (0.2, 1, 0) gives d2
            // 4, lineProj 2 and t 0.5. The axis point is (0, 1, 0) and the radial offset is 0.2,
            // which is within 0.5. The hit is (0.5, 1, 0). A point exactly on the surface counts
            // as inside.
            var lerpRadius = Mathf.Lerp( capsule.a.r, capsule.b.r, lineProj / capsule.d2 );
            if ( diffMagnitude > lerpRadius ) {
                hitPoint = ms_zero;
                return false;
            }
            var perlerpRadius = lineProj / capsule.d2;
            // Rebuilds the axis point a.p + d·t; the hit is that point plus the unit radial
            // direction times the radius.
            var pca = capsule.a.p.x + ( capsule.d.x * perlerpRadius );
            var pcb = capsule.a.p.y + ( capsule.d.y * perlerpRadius );
            var pcc = capsule.a.p.z + ( capsule.d.z * perlerpRadius );
            
            var diffnormal = diff.normalized;
            var perpx = pca + ( diffnormal.x * lerpRadius );
            var perpy = pcb + ( diffnormal.y * lerpRadius );
            var perpz = pcc + ( diffnormal.z * lerpRadius );
            
            hitPoint = new Vector3( perpx, perpy, perpz );
            
            return true;
        }
    }
}
