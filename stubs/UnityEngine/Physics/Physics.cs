// Stand-in for the Unity engine (UnityEngine.Physics, Collider, BoxCollider, RaycastHit, LayerMask): ray casts hit the
// enabled box colliders of active objects in the layers asked for (real ray/box math); there is no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Distance along the ray to this collider, or false.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public sealed class BoxCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // The slab test in the box's own space.
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = transform;
            Vector3 origin = t.InverseTransformPoint(ray.origin);
            Vector3 through = t.InverseTransformPoint(ray.origin + ray.direction);
            Vector3 direction = through - origin;
            Vector3 min = m_Center - m_Size * 0.5f;
            Vector3 max = m_Center + m_Size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axisHit = -1;
            float sign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(direction[axis]) < 1E-8f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - origin[axis]) / direction[axis];
                float t2 = (max[axis] - origin[axis]) / direction[axis];
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tMin) { tMin = t1; axisHit = axis; sign = s; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMax < 0f) return false;
            // A ray that starts inside the box reports a hit at distance 0 here (tMin is negative,
            // so hitT becomes 0), unlike Unity, whose Physics.Raycast does not detect a collider
            // the ray starts inside.
            float hitT = tMin >= 0f ? tMin : 0f;
            Vector3 localHit = origin + direction * hitT;
            distance = Vector3.Distance(ray.origin, t.TransformPoint(localHit));
            Vector3 localNormal = Vector3.zero;
            if (axisHit >= 0) localNormal[axisHit] = sign;
            normal = t.TransformDirection(localNormal).normalized;
            return true;
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // The nearest hit within maxDistance among the colliders whose layer is in layerMask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component component in go.m_Components)
                {
                    // Only BoxCollider overrides Intersect, so any other collider type is never
                    // hit in this stub, unlike Unity, where every collider shape can be hit by a
                    // ray cast.
                    var collider = component as Collider;
                    if ((object)collider == null || collider.m_Destroyed || !collider.enabled) continue;
                    float distance;
                    Vector3 normal;
                    if (!collider.Intersect(ray, out distance, out normal) || distance > maxDistance) continue;
                    if (found && distance >= hitInfo.m_Distance) continue;
                    found = true;
                    hitInfo.m_Collider = collider;
                    hitInfo.m_Distance = distance;
                    hitInfo.m_Point = ray.GetPoint(distance);
                    hitInfo.m_Normal = normal;
                }
            }
            return found;
        }
    }

    // Layers 0-7 are Unity's own; other names get the next free user layer (8-31) the first time they are asked
    // for, standing for the project's layer settings.
    [Serializable]
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer)) return layer;
                // An unknown name is given a new layer here, one past the highest layer in use
                // (the first such name gets 8), whereas Unity returns -1 for a name not set up in
                // the project's layer settings; here -1 comes only for null or once layer 31 is
                // taken.
                int next = 8;
                foreach (int used in s_Layers.Values) if (used >= next) next = used + 1;
                if (next > 31) return -1;
                s_Layers[layerName] = next;
                return next;
            }
        }
    }
}
