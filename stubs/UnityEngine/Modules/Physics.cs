// Stands in for the engine's physics module: colliders and bodies keep their values; queries test the colliders that
// exist by their world bounds (a world with no level geometry, so mostly nothing is hit); nothing is simulated, but each fixed
// step reports the trigger contacts that the colliders' bounds make.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        static IEnumerable<Collider> Live(int layerMask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        // The nearest collider whose bounds the ray enters within the distance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool hit = false;
            // Colliders are tested by their axis-aligned world bounds, so a sphere or rotated box
            // is hit on its enclosing box; Unity tests the shape.
            foreach (Collider c in Live(layerMask))
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance)
                {
                    maxDistance = d; hit = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
                }
            return hit;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) =>
            Raycast(new Ray(start, end - start), out _, (end - start).magnitude, layerMask);
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Live(-1).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        // Trigger contacts, tested after each fixed step as the engine's physics step does: a collider moved by a rigid body (on its
        // object or a parent) whose bounds come to overlap a trigger collider's sends OnTriggerEnter to both objects, and
        // OnTriggerExit once they part (or one of them is switched off or gone).
        static HashSet<(Collider trigger, Collider body)> s_contacts = new HashSet<(Collider, Collider)>();
        internal static void StepTriggers()
        {
            Collider[] live = Live(-1).Where(c => c.gameObject.activeInHierarchy).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in live.Where(c => c.isTrigger))
                foreach (Collider body in live)
                {
                    Rigidbody rb = body.GetComponentInParent<Rigidbody>();
                    // The collider paired with the trigger must sit under a rigid body; Unity also
                    // reports a trigger carrying its own rigid body against a collider with none.
                    if (body != trigger && rb != null && rb != trigger.GetComponentInParent<Rigidbody>() && trigger.bounds.Intersects(body.bounds)) now.Add((trigger, body));
                }
            foreach (var contact in now) if (!s_contacts.Contains(contact)) SendContact(contact, "OnTriggerEnter");
            foreach (var contact in s_contacts) if (!now.Contains(contact)) SendContact(contact, "OnTriggerExit");
            s_contacts = now;
        }
        static void SendContact((Collider trigger, Collider body) contact, string message)
        {
            if (contact.trigger) contact.trigger.gameObject.SendMessage(message, contact.body, SendMessageOptions.DontRequireReceiver);
            if (contact.body) contact.body.gameObject.SendMessage(message, contact.trigger, SendMessageOptions.DontRequireReceiver);
        }

        // Overlap of the two colliders' world bounds; the way out along the axis of least overlap.
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero; distance = 0f;
            // Both shapes are reduced to their axis-aligned bounds at the given poses, so the
            // depth is that of the boxes, not of the shapes as Unity computes it.
            Bounds a = colliderA.BoundsAt(positionA, rotationA), b = colliderB.BoundsAt(positionB, rotationB);
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float push = b.max[i] - a.min[i], pull = a.max[i] - b.min[i];
                if (push <= 0f || pull <= 0f) { direction = Vector3.zero; distance = 0f; return false; }
                float d = Mathf.Min(push, pull);
                if (d < best) { best = d; direction = Vector3.zero; direction[i] = push < pull ? 1f : -1f; distance = d; }
            }
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Unity gives the transform and rigid body the collider is attached to, which may be a
        /// parent's; here only the collider's own object is looked at.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.GetComponent<Rigidbody>() : null;
    }

    // Layer names get indices as the project's layer table would: the built-in ones, then each new name the next free slot.
    public struct LayerMask
    {
        static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = s_names.IndexOf(layerName);
            if (i >= 0) return i;
            // Unity gives -1 for a name missing from the layer table; here only an empty name or a
            // full table of 32 gives -1.
            if (s_names.Count >= 32) return -1;
            s_names.Add(layerName);
            return s_names.Count - 1;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        // World bounds of the shape; the base collider is a point at its transform.
        public Bounds bounds => BoundsAt(transform.position, transform.rotation);
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.zero);
        internal Bounds BoundsAt(Vector3 position, Quaternion rotation)
        {
            Bounds local = LocalBox;
            Vector3 scale = transform.lossyScale;
            Bounds world = new Bounds(position + rotation * Vector3.Scale(local.center, scale), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                world.Encapsulate(position + rotation * Vector3.Scale(corner, scale));
            }
            return world;
        }
        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            // A sphere or capsule is clamped to its box, so the point can be a box corner off the
            // real surface.
            Bounds box = LocalBox;
            Vector3 min = box.min, max = box.max;
            for (int i = 0; i < 3; i++) local[i] = Mathf.Clamp(local[i], min[i], max[i]);
            Vector3 p = transform.TransformPoint(local);
            return (p - position).sqrMagnitude < 1e-10f ? position : p;
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            bool hit = bounds.IntersectRay(ray, out float d) && d <= maxDistance;
            hitInfo = hit ? new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this } : default;
            return hit;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * (2f * radius));
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox
        {
            get { Vector3 s = Vector3.one * (2f * radius); s[direction] = Mathf.Max(height, 2f * radius); return new Bounds(center, s); }
        }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : base.LocalBox;
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public bool detectCollisions { get; set; } = true;
        public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;
        /// <summary>
        /// Torque is divided by mass; Unity scales it by the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque) => angularVelocity += torque / mass * Time.fixedDeltaTime;
        // A push away from the blast, fading to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float d = away.magnitude;
            if (explosionRadius > 0f && d > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - d / explosionRadius : 1f;
            AddForce((d > 0f ? away / d : Vector3.up) * (explosionForce * falloff));
        }
    }

    public class Cloth : Component
    {
        public bool enabled { get; set; } = true;
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public ClothSkinningCoefficient[] coefficients { get; set; } = new ClothSkinningCoefficient[0];
    }
    public struct ClothSkinningCoefficient { public float maxDistance; public float collisionSphereDistance; }

    public class WindZone : Component
    {
        public WindZoneMode mode { get; set; }
        public float radius { get; set; } = 20f;
        public float windMain { get; set; } = 1f;
        public float windTurbulence { get; set; } = 1f;
        public float windPulseMagnitude { get; set; } = 0.5f;
        public float windPulseFrequency { get; set; } = 0.01f;
    }
    public enum WindZoneMode { Directional, Spherical }
}
