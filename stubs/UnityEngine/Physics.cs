// Stand-in for Unity's physics: Collider, BoxCollider, SphereCollider, PhysicMaterial, Rigidbody,
// RaycastHit, Collision and Physics. Colliders are axis-aligned world boxes (rotation ignored);
// the step integrates bodies, pushes them out of solid colliders and sends contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        // Identity used for contact pairs; never copied to clones.
        [NonSerialized] internal int m_PhysicsId;

        // The collider's box in its own space, before scale.
        internal virtual Bounds LocalBox
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }

        // World box from the transform's position and lossy scale; rotation is ignored.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                Vector3 scale = transform.lossyScale;
                Vector3 absScale = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
                Vector3 worldCenter = transform.position + Vector3.Scale(local.center, scale);
                return new Bounds(worldCenter, Vector3.Scale(local.size, absScale));
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        internal int PhysicsId
        {
            get
            {
                if (m_PhysicsId == 0)
                {
                    m_PhysicsId = ++Physics.s_NextId;
                }
                return m_PhysicsId;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox
        {
            get { return new Bounds(center, size); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override Bounds LocalBox
        {
            get
            {
                float d = 2f * radius;
                return new Bounds(center, new Vector3(d, d, d));
            }
        }
    }

    public class Rigidbody : Component
    {
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float drag;
        public float angularDrag = 0.05f;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }
    }

    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
    }

    public class Collision
    {
        private readonly Collider m_Collider;

        internal Collision(Collider other)
        {
            m_Collider = other;
        }

        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly Vector3 s_DefaultGravity = new Vector3(0f, -9.81f, 0f);
        private static bool[,] s_Ignored = new bool[32, 32];
        private static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();
        internal static int s_NextId;

        public static Vector3 gravity = s_DefaultGravity;

        private sealed class Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        // ---- Layer collision matrix ----

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            IgnoreLayerCollision(layer1, layer2, true);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("IgnoreLayerCollision: layer numbers must be between 0 and 31");
                return;
            }
            s_Ignored[layer1, layer2] = ignore;
            s_Ignored[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                return false;
            }
            return s_Ignored[layer1, layer2];
        }

        private static bool Ignored(Collider a, Collider b)
        {
            return GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        private static bool InMask(Collider c, int layerMask)
        {
            int layer = c.gameObject.layer;
            return layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0;
        }

        // Enabled colliders of active scene objects.
        private static List<Collider> LiveColliders()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>();
            List<Collider> list = new List<Collider>(all.Length);
            foreach (Collider c in all)
            {
                if (c != null && c.enabled)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        // ---- Queries ----

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            float r2 = radius * radius;
            foreach (Collider c in LiveColliders())
            {
                if (InMask(c, layerMask) && c.bounds.SqrDistance(position) <= r2)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return CastAll(ray.origin, ray.direction, 0f, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return CastAll(ray.origin, ray.direction, 0f, maxDistance, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
        {
            return CastAll(origin, direction, 0f, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return CastAll(origin, direction, 0f, maxDistance, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return CastAll(origin, direction, 0f, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius)
        {
            return CastAll(ray.origin, ray.direction, radius, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance)
        {
            return CastAll(ray.origin, ray.direction, radius, maxDistance, DefaultRaycastLayers);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction)
        {
            return CastAll(origin, direction, radius, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
        {
            return CastAll(origin, direction, radius, maxDistance, DefaultRaycastLayers);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return CastAll(origin, direction, radius, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = CastAll(origin, direction, 0f, maxDistance, layerMask);
            hitInfo = new RaycastHit();
            if (hits.Length == 0)
            {
                return false;
            }
            hitInfo = hits[0];
            for (int i = 1; i < hits.Length; i++)
            {
                if (hits[i].distance < hitInfo.distance)
                {
                    hitInfo = hits[i];
                }
            }
            return true;
        }

        public static bool Raycast(Ray ray)
        {
            return Raycast(ray.origin, ray.direction);
        }

        public static bool Raycast(Ray ray, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, maxDistance);
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // A ray (radius 0) or swept sphere against each collider's box widened by the radius.
        // A collider containing the origin is hit at distance 0.
        private static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> result = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return result.ToArray();
            }
            Ray ray = new Ray(origin, dir);
            foreach (Collider c in LiveColliders())
            {
                if (!InMask(c, layerMask))
                {
                    continue;
                }
                Bounds box = c.bounds;
                Bounds wide = box;
                if (radius > 0f)
                {
                    wide.Expand(2f * radius);
                }
                float distance;
                if (!wide.IntersectRay(ray, out distance) || distance > maxDistance)
                {
                    continue;
                }
                Vector3 centerAt = ray.GetPoint(distance);
                Vector3 point = radius > 0f ? box.ClosestPoint(centerAt) : centerAt;
                Vector3 normal = distance <= 0f ? -dir : FaceNormal(wide, centerAt);
                result.Add(new RaycastHit(c, point, normal, distance));
            }
            return result.ToArray();
        }

        // The outward normal of the box face nearest to a point on its surface.
        private static Vector3 FaceNormal(Bounds box, Vector3 p)
        {
            Vector3 local = p - box.center;
            Vector3 ext = box.extents;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float e = ext[i] > 0f ? Math.Abs(local[i]) / ext[i] : float.PositiveInfinity;
                if (e > best)
                {
                    best = e;
                    axis = i;
                }
            }
            Vector3 n = Vector3.zero;
            n[axis] = local[axis] >= 0f ? 1f : -1f;
            return n;
        }

        // ---- Simulation (driven by Host.Step) ----

        internal static void ResetAll()
        {
            s_Ignored = new bool[32, 32];
            s_Contacts.Clear();
            gravity = s_DefaultGravity;
        }

        internal static void Simulate(float dt)
        {
            List<Collider> colliders = LiveColliders();
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();

            // The rigidbody each collider belongs to, looked up once for the frame.
            Dictionary<Collider, Rigidbody> owner = new Dictionary<Collider, Rigidbody>(ReferenceComparer<Collider>.Instance);
            foreach (Collider c in colliders)
            {
                owner[c] = c.attachedRigidbody;
            }

            // Solid colliders that no body owns do not move during the step: cache their boxes.
            Dictionary<Collider, Bounds> staticBoxes = new Dictionary<Collider, Bounds>(ReferenceComparer<Collider>.Instance);
            foreach (Collider c in colliders)
            {
                if (owner[c] == null)
                {
                    staticBoxes[c] = c.bounds;
                }
            }

            foreach (Rigidbody body in bodies)
            {
                if (body == null || body.isKinematic)
                {
                    continue;
                }
                Integrate(body, dt);
                PushOut(body, colliders, owner, staticBoxes);
            }

            UpdateContacts(colliders, owner);
        }

        private static void Integrate(Rigidbody body, float dt)
        {
            if (body.useGravity)
            {
                body.velocity += gravity * dt;
            }
            if (body.drag > 0f)
            {
                body.velocity *= 1f / (1f + body.drag * dt);
            }
            if (body.angularDrag > 0f)
            {
                body.angularVelocity *= 1f / (1f + body.angularDrag * dt);
            }
            body.transform.position = body.transform.position + body.velocity * dt;
            float speed = body.angularVelocity.magnitude;
            if (speed > 0f)
            {
                Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, body.angularVelocity / speed);
                body.transform.rotation = turn * body.transform.rotation;
            }
        }

        private const float PenetrationSlop = 1e-6f;
        private const int MaxPushIterations = 8;

        // Resolves the deepest overlap first (by volume), then looks again, so a body sliding over
        // a seam between two boxes is lifted by the one it stands on rather than stopped by the edge
        // of the next.
        private static void PushOut(Rigidbody body, List<Collider> colliders, Dictionary<Collider, Rigidbody> owner,
            Dictionary<Collider, Bounds> staticBoxes)
        {
            List<Collider> own = new List<Collider>();
            foreach (Collider c in colliders)
            {
                if (!c.isTrigger && ReferenceEquals(owner[c], body))
                {
                    own.Add(c);
                }
            }
            if (own.Count == 0)
            {
                return;
            }

            for (int iteration = 0; iteration < MaxPushIterations; iteration++)
            {
                float bestVolume = 0f;
                int bestAxis = -1;
                float bestDepth = 0f;
                float bestSign = 0f;
                foreach (Collider mine in own)
                {
                    Bounds a = mine.bounds;
                    Vector3 aMin = a.min, aMax = a.max;
                    foreach (Collider other in colliders)
                    {
                        if (other.isTrigger || ReferenceEquals(owner[other], body) || Ignored(mine, other))
                        {
                            continue;
                        }
                        Bounds b;
                        if (!staticBoxes.TryGetValue(other, out b))
                        {
                            b = other.bounds;
                        }
                        Vector3 bMin = b.min, bMax = b.max;
                        int axis = -1;
                        float least = float.PositiveInfinity;
                        float volume = 1f;
                        bool overlapping = true;
                        for (int i = 0; i < 3; i++)
                        {
                            float overlap = Math.Min(aMax[i], bMax[i]) - Math.Max(aMin[i], bMin[i]);
                            if (overlap <= PenetrationSlop)
                            {
                                overlapping = false;
                                break;
                            }
                            volume *= overlap;
                            if (overlap < least)
                            {
                                least = overlap;
                                axis = i;
                            }
                        }
                        if (overlapping && volume > bestVolume)
                        {
                            bestVolume = volume;
                            bestAxis = axis;
                            bestDepth = least;
                            // Out on the side of the other box that this box's centre is on.
                            bestSign = a.center[axis] < b.center[axis] ? -1f : 1f;
                        }
                    }
                }
                if (bestAxis < 0)
                {
                    return;
                }
                Vector3 move = Vector3.zero;
                move[bestAxis] = bestSign * bestDepth;
                body.transform.position = body.transform.position + move;
                Vector3 v = body.velocity;
                v[bestAxis] = 0f;
                body.velocity = v;
            }
        }

        private const float ContactTolerance = 1e-4f;

        private static bool Touching(Bounds a, Bounds b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (aMin[i] > bMax[i] + ContactTolerance || bMin[i] > aMax[i] + ContactTolerance)
                {
                    return false;
                }
            }
            return true;
        }

        private static long PairKey(Collider a, Collider b)
        {
            long ia = a.PhysicsId;
            long ib = b.PhysicsId;
            return ia < ib ? (ia << 32) | ib : (ib << 32) | ia;
        }

        private static void UpdateContacts(List<Collider> colliders, Dictionary<Collider, Rigidbody> owner)
        {
            Bounds[] boxes = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                boxes[i] = colliders[i].bounds;
            }

            // Pairs overlapping now, in a stable order.
            Dictionary<long, Contact> current = new Dictionary<long, Contact>();
            List<Contact> entered = new List<Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                Rigidbody bodyA = owner[a];
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (j == i)
                    {
                        continue;
                    }
                    Collider b = colliders[j];
                    Rigidbody bodyB = owner[b];
                    // Each pair once: from the side with a body, or the lower index when both have one.
                    if (bodyA == null || (bodyB != null && j < i))
                    {
                        continue;
                    }
                    if (bodyB != null && ReferenceEquals(bodyA, bodyB))
                    {
                        continue;
                    }
                    if (Ignored(a, b) || !Touching(boxes[i], boxes[j]))
                    {
                        continue;
                    }
                    long key = PairKey(a, b);
                    if (current.ContainsKey(key))
                    {
                        continue;
                    }
                    Contact existing;
                    if (s_Contacts.TryGetValue(key, out existing))
                    {
                        current[key] = existing;
                    }
                    else
                    {
                        Contact contact = new Contact();
                        contact.a = a;
                        contact.b = b;
                        contact.trigger = a.isTrigger || b.isTrigger;
                        current[key] = contact;
                        entered.Add(contact);
                    }
                }
            }

            List<Contact> exited = new List<Contact>();
            foreach (KeyValuePair<long, Contact> pair in s_Contacts)
            {
                if (!current.ContainsKey(pair.Key))
                {
                    exited.Add(pair.Value);
                }
            }
            s_Contacts = current;

            foreach (Contact contact in exited)
            {
                if (contact.trigger)
                {
                    SendBoth(contact, "OnTriggerExit", false);
                }
            }
            foreach (Contact contact in entered)
            {
                SendBoth(contact, contact.trigger ? "OnTriggerEnter" : "OnCollisionEnter", !contact.trigger);
            }
        }

        // Each side gets the other collider (or a Collision about it). A side whose object is gone
        // gets nothing, and nothing is said about a collider that is gone.
        private static void SendBoth(Contact contact, string method, bool collision)
        {
            Collider a = contact.a;
            Collider b = contact.b;
            if (a == null || b == null)
            {
                return;
            }
            GameObject goA = a.gameObject;
            GameObject goB = b.gameObject;
            if (goA != null)
            {
                Host.Send(goA, method, collision ? (object)new Collision(b) : b);
            }
            if (goB != null && b != null && a != null)
            {
                Host.Send(goB, method, collision ? (object)new Collision(a) : a);
            }
        }

        private sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
        {
            public static readonly ReferenceComparer<T> Instance = new ReferenceComparer<T>();

            public bool Equals(T x, T y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(T obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
