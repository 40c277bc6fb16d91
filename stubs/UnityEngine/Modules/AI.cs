// Stands in for the engine's navigation module: the whole world is one flat walkable mesh, so points sample to
// themselves, nothing blocks a ray, and a path goes straight from its start to its end.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public class NavMeshPath
    {
        Vector3[] m_corners = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners => (Vector3[])m_corners.Clone();
        internal void Set(params Vector3[] corners) { m_corners = corners; status = NavMeshPathStatus.PathComplete; }
        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Mathf.Min(results.Length, m_corners.Length);
            System.Array.Copy(m_corners, results, n);
            return n;
        }
        public void ClearCorners() { m_corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // The project's area table: the built-in areas, then each new name the next free slot.
        static readonly List<string> s_areas = new List<string> { "Walkable", "Not Walkable", "Jump" };
        static readonly Dictionary<int, float> s_costs = new Dictionary<int, float> { [2] = 2f };
        public static int GetAreaFromName(string areaName)
        {
            if (string.IsNullOrEmpty(areaName)) return -1;
            int i = s_areas.IndexOf(areaName);
            if (i >= 0) return i;
            if (s_areas.Count >= 32) return -1;
            s_areas.Add(areaName);
            return s_areas.Count - 1;
        }
        public static float GetAreaCost(int areaIndex) => s_costs.TryGetValue(areaIndex, out float cost) ? cost : 1f;
        public static void SetAreaCost(int areaIndex, float cost) => s_costs[areaIndex] = cost;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(sourcePosition, targetPosition);
            return true;
        }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f };
            return true;
        }
        // Nothing stands between two points: the ray reaches its target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition) };
            return false;
        }
        // A mesh without borders has no edge to find.
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            return false;
        }
    }

    // Walks its transform straight to its destination at its speed each frame while not stopped (a MonoBehaviour here so
    // that the player loop drives it).
    public class NavMeshAgent : MonoBehaviour
    {
        readonly NavMeshPath m_path = new NavMeshPath();
        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public int areaMask { get; set; } = -1;
        public bool autoRepath { get; set; } = true;
        public bool isStopped { get; set; }
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        Vector3 destination;
        bool hasPath;
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = CalculatePath(target, m_path);
            return hasPath;
        }
        void Update()
        {
            if (!hasPath || isStopped) return;
            Vector3 to = destination - transform.position;
            float step = speed * Time.deltaTime;
            if (to.magnitude <= step) { transform.position = destination; hasPath = false; }
            else transform.position += to.normalized * step;
        }
    }

    public class NavMeshObstacle : Behaviour { }

    public class OffMeshLink : Behaviour
    {
        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }
        public bool biDirectional { get; set; } = true;
    }
}
