// Stand-in for the Unity engine's physics queries on box colliders: world-space boxes from each
// collider's centre and size on its transform, ray casts, sphere checks, layer masks and the
// collision-ignore table. Rigidbody holds its settings only; nothing is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>A ray that starts inside the box does not hit it, as in the engine.</summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            // This stub tests the box given by bounds, which for a rotated BoxCollider is the
            // axis-aligned box around it, so the hit region is larger; Unity tests the collider's
            // own oriented shape.
            Bounds box = bounds; Vector3 min = box.min, max = box.max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity; int axis = -1; float sign = 0f;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { min.x, min.y, min.z }, high = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(direction[i]) < 1e-9f) { if (origin[i] < low[i] || origin[i] > high[i]) return false; continue; }
                float t1 = (low[i] - origin[i]) / direction[i], t2 = (high[i] - origin[i]) / direction[i];
                float entry = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (entry > near) { near = entry; axis = i; sign = direction[i] > 0 ? -1f : 1f; }
                far = Math.Min(far, exit);
            }
            if (axis < 0 || near > far || near < 0f || near > maxDistance) return false;
            Vector3 normal = Vector3.zero;
            if (axis == 0) normal.x = sign; else if (axis == 1) normal.y = sign; else normal.z = sign;
            hit = new RaycastHit { point = ray.GetPoint(near), normal = normal, distance = near, collider = this };
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>The axis-aligned box around the collider's eight transformed corners.</summary>
        public override Bounds bounds {
            get {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int corner = 0; corner < 8; corner++) {
                    Vector3 local = center + new Vector3(((corner & 1) - .5f) * size.x, ((corner >> 1 & 1) - .5f) * size.y, ((corner >> 2 & 1) - .5f) * size.z);
                    Vector3 world = transform.TransformPoint(local);
                    min = new Vector3(Math.Min(min.x, world.x), Math.Min(min.y, world.y), Math.Min(min.z, world.z));
                    max = new Vector3(Math.Max(max.x, world.x), Math.Max(max.y, world.y), Math.Max(max.z, world.z));
                }
                return new Bounds((min + max) * .5f, max - min);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
    }

    public static class LayerMask
    {
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int> {
            { "Default", 0 }, { "character", 9 }, { "piece", 10 }, { "terrain", 11 }, { "static_solid", 15 }, { "vehicle", 28 } };
        public static int NameToLayer(string layerName) => Layers.TryGetValue(layerName, out int layer) ? layer : -1;
        public static int GetMask(params string[] layerNames) { int mask = 0; foreach (string name in layerNames) { int layer = NameToLayer(name); if (layer >= 0) mask |= 1 << layer; } return mask; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> IgnoredPairs = new HashSet<(Collider, Collider)>();
        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers) =>
            Object.All.OfType<Collider>().Where(c => c && c.enabled && c.gameObject.activeInHierarchy && (layerMask & 1 << c.gameObject.layer) != 0
                && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore)).ToList();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Ray ray = new Ray(origin, direction); var hits = new List<RaycastHit>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction)) if (collider.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
            return hits.ToArray();
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default; bool found = false;
            foreach (RaycastHit hit in RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction))
                if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
            return found;
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction)) {
                // Like the ray cast, this tests the axis-aligned bounds rather than the collider's
                // own shape, as Unity does.
                Bounds box = collider.bounds; Vector3 min = box.min, max = box.max;
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if ((closest - position).sqrMagnitude <= radius * radius) return true;
            }
            return false;
        }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { IgnoredPairs.Add((collider1, collider2)); return; }
            IgnoredPairs.Remove((collider1, collider2)); IgnoredPairs.Remove((collider2, collider1));
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => IgnoredPairs.Contains((collider1, collider2)) || IgnoredPairs.Contains((collider2, collider1));
    }
}
