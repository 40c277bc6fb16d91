/*
 * Keeps what the movers share while finding their way: the pool of phantom movers that stand in for
 * a character at a place it is jumping or being pushed to, and the scratch clusters the steering
 * code groups obstacles into.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
    public class PathFindingManager : SingletonBehavior<PathFindingManager>
    {
        /// <summary>A mover seen as a circle that a path must go around.</summary>
        public class Obstacle
        {
            public Mover Mover;
            public Vector2 Position;
            public float ObstacleRadius;
            public float Radius;
            public float RadiusSq;

            public Obstacle(Mover mover, float pathRadius)
            {
                Mover = mover;
                Position = Onyx.Math.ToVector2(mover.transform.position);
                ObstacleRadius = mover.Radius;
                Radius = ObstacleRadius + pathRadius;
                RadiusSq = Radius * Radius;
            }
        }

        public static Mover.ObstacleCluster[] ObstacleClusters = CreateClusters(64);

        public GameObject PhantomMoverTemplate;

        private PhantomMoverManager m_phantomMoverManager;

        public PhantomMoverManager PhantomMoverManager
        {
            get
            {
                if (m_phantomMoverManager == null)
                {
                    m_phantomMoverManager = new PhantomMoverManager();
                    GameObject template = PhantomMoverTemplate;
                    if (template == null)
                    {
                        template = new GameObject("Phantom Mover");
                        template.AddComponent<Mover>().IsPhantom = true;
                        template.SetActive(false);
                        template.transform.parent = transform;
                    }
                    m_phantomMoverManager.Initialize(transform, template);
                }
                return m_phantomMoverManager;
            }
        }

        private static Mover.ObstacleCluster[] CreateClusters(int count)
        {
            Mover.ObstacleCluster[] clusters = new Mover.ObstacleCluster[count];
            for (int i = 0; i < count; i++) clusters[i] = new Mover.ObstacleCluster();
            return clusters;
        }
    }
}
