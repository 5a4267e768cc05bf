// Stand-in for the Unity engine (UnityEngine): trigger physics on axis-aligned world boxes -
// colliders, Rigidbody, Bounds, Ray, RaycastHit, LayerMask and Physics (trigger messages,
// IgnoreLayerCollision, Raycast). Bodies are not simulated: nothing falls or pushes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        public bool Intersects(Bounds other)
        {
            Vector3 a0 = min, a1 = max, b0 = other.min, b1 = other.max;
            // Boxes that only touch on a face do not intersect here because the tests are strict,
            // unlike Unity's Bounds.Intersects, which counts touching boxes as intersecting.
            return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
        }

        /// <summary>Distance along the ray to where it enters the box; false if it misses or starts inside.</summary>
        internal bool IntersectRay(Ray ray, out float distance)
        {
            double tEnter = double.NegativeInfinity, tExit = double.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-12)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                double t1 = (lo[axis] - o[axis]) / d[axis];
                double t2 = (hi[axis] - o[axis]) / d[axis];
                tEnter = Math.Max(tEnter, Math.Min(t1, t2));
                tExit = Math.Min(tExit, Math.Max(t1, t2));
            }
            distance = (float)tEnter;
            return tEnter <= tExit && tEnter >= 0;
        }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin => m_Origin;
        public Vector3 direction => m_Direction;

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        internal Vector3 hitPoint;
        internal float hitDistance;

        public Collider collider => hitCollider;
        /// <summary>
        /// This is always the collider's own Transform, unlike Unity, which gives the Transform of
        /// the attached Rigidbody when there is one.
        /// </summary>
        public Transform transform => ReferenceEquals(hitCollider, null) ? null : hitCollider.transform;
        public Vector3 point => hitPoint;
        public float distance => hitDistance;
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Obstacle", 9 },
            { "Player", 12 }
        };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        /// <summary>
        /// Unity's built-in layers and the project's, "Obstacle" = 9 and "Player" = 12; -1 for any
        /// other name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>The Rigidbody on this object or the nearest ancestor holding one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !ReferenceEquals(t, null); t = t.parentTransform)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (!ReferenceEquals(body, null))
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The world-space axis-aligned box around the collider's shape.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 center, size;
                LocalBox(out center, out size);
                Affine m = transform.LocalToWorld();
                Vector3 e = size * 0.5f;
                Vector3 worldExtents = new Vector3(
                    Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                    Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                    Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
                return new Bounds(m.MultiplyPoint(center), worldExtents * 2f);
            }
        }

        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
        }

        internal override void OnSceneRegister() => Physics.colliders.Add(this);
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = m_Center;
            size = m_Size;
        }
    }

    /// <summary>Treated as the box around the sphere.</summary>
    public class SphereCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = m_Center;
            // The box turns with the object's rotation, so a rotated sphere gets wider world
            // bounds than in Unity, whose sphere bounds stay the center plus or minus the scaled
            // radius at any rotation.
            size = Vector3.one * (2f * m_Radius);
        }
    }

    /// <summary>Treated as the box around the capsule; direction 0, 1, 2 = along x, y, z.</summary>
    public class CapsuleCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private float m_Radius = 0.5f;
        [SerializeField]
        private float m_Height = 2f;
        [SerializeField]
        private int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = m_Center;
            size = Vector3.one * (2f * m_Radius);
            if (m_Direction >= 0 && m_Direction <= 2)
            {
                size[m_Direction] = Math.Max(m_Height, 2f * m_Radius);
            }
        }
    }

    /// <summary>Marks a body for the trigger rule; its motion is not simulated.</summary>
    public class Rigidbody : Component
    {
        [SerializeField]
        private bool m_IsKinematic;
        [SerializeField]
        private bool m_UseGravity = true;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
    }

    public static class Physics
    {
        private struct Pair
        {
            public Collider a;
            public Collider b;
        }

        internal static List<Collider> colliders = new List<Collider>();
        private static bool[,] ignored = new bool[32, 32];
        private static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                throw new ArgumentException("IgnoreLayerCollision: layers must be between 0 and 31");
            }
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        /// <summary>The nearest enabled collider on an active scene object hit by the ray (layer Ignore Raycast excluded).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool any = false;
            foreach (Collider c in colliders.ToArray())
            {
                if (!Usable(c) || c.gameObject.layer == 2)
                {
                    continue;
                }
                float distance;
                if (c.bounds.IntersectRay(ray, out distance) && (!any || distance < hitInfo.hitDistance))
                {
                    any = true;
                    hitInfo.hitCollider = c;
                    hitInfo.hitDistance = distance;
                    hitInfo.hitPoint = ray.GetPoint(distance);
                }
            }
            return any;
        }

        private static bool Usable(Collider c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        /// <summary>
        /// Finds the overlapping pairs (one side a trigger, one side with a Rigidbody, not the same
        /// body, layers not ignored) and sends OnTriggerEnter, OnTriggerStay and OnTriggerExit.
        /// </summary>
        internal static void Step()
        {
            colliders.RemoveAll(c => c.destroyed);
            List<Collider> active = new List<Collider>();
            List<Bounds> boxes = new List<Bounds>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Collider c in colliders)
            {
                if (Usable(c))
                {
                    active.Add(c);
                    boxes.Add(c.bounds);
                    bodies.Add(c.attachedRigidbody);
                }
            }

            Dictionary<long, Pair> now = new Dictionary<long, Pair>();
            for (int i = 0; i < active.Count; i++)
            {
                if (ReferenceEquals(bodies[i], null))
                {
                    continue;
                }
                for (int j = 0; j < active.Count; j++)
                {
                    if (j == i || (!ReferenceEquals(bodies[j], null) && j < i) || ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    Collider a = active[i], b = active[j];
                    if ((!a.isTrigger && !b.isTrigger) || ignored[a.gameObject.layer & 31, b.gameObject.layer & 31])
                    {
                        continue;
                    }
                    if (boxes[i].Intersects(boxes[j]))
                    {
                        if (a.id > b.id)
                        {
                            Collider swap = a;
                            a = b;
                            b = swap;
                        }
                        now[((long)a.id << 32) | (uint)b.id] = new Pair { a = a, b = b };
                    }
                }
            }

            Dictionary<long, Pair> before = touching;
            touching = now;
            foreach (KeyValuePair<long, Pair> p in before)
            {
                if (!now.ContainsKey(p.Key))
                {
                    // A pair also ends when a collider is disabled, deactivated or destroyed, and
                    // the side that still exists gets OnTriggerExit, unlike Unity, which sends no
                    // exit event in those cases.
                    Notify(p.Value, "OnTriggerExit");
                }
            }
            foreach (KeyValuePair<long, Pair> p in now)
            {
                Notify(p.Value, before.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }

        private static void Notify(Pair pair, string message)
        {
            Send(pair.a, pair.b, message);
            Send(pair.b, pair.a, message);
        }

        /// <summary>To the collider's object, and to its Rigidbody's object when that is another one.</summary>
        private static void Send(Collider self, Collider other, string message)
        {
            if (self.destroyed)
            {
                return;
            }
            Engine.SendToObject(self.gameObject, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (!ReferenceEquals(body, null) && !ReferenceEquals(body.gameObject, self.gameObject))
            {
                Engine.SendToObject(body.gameObject, message, other);
            }
        }

        internal static void Reset()
        {
            colliders = new List<Collider>();
            ignored = new bool[32, 32];
            touching = new Dictionary<long, Pair>();
        }
    }
}
