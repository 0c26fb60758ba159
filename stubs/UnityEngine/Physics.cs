// Stand-in for Unity's physics: Collider, BoxCollider, SphereCollider, PhysicMaterial, Rigidbody,
// RaycastHit, Collision and Physics. Colliders are axis-aligned world boxes (rotation ignored);
// the step integrates bodies, pushes them out of solid colliders and sends contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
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
                return new Bounds(transform.position + Vector3.Scale(local.center, scale), Vector3.Scale(local.size, absScale));
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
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
        /// <summary>
        /// The sphere is modelled here as the cube around it, with side 2 × radius scaled per axis,
        /// so overlaps and casts also reach its corners. Unity's sphere collider is round.
        /// </summary>
        public float radius = 0.5f;

        internal override Bounds LocalBox
        {
            get { return new Bounds(center, Vector3.one * (2f * radius)); }
        }
    }

    public class Rigidbody : Component
    {
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float drag;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        /// <summary>
        /// This is always the collider's own transform here. Unity gives the transform of the
        /// attached Rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return collider.transform; } }
    }

    public class Collision
    {
        public Collider collider;

        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics
    {
        private static bool[,] s_Ignored = new bool[32, 32];
        private static List<Contact> s_Contacts = new List<Contact>();

        private sealed class Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            // Unity's overload takes a third argument that can clear the flag; this stub can only
            // set it. In this class, only ResetAll clears it.
            s_Ignored[layer1, layer2] = true;
            s_Ignored[layer2, layer1] = true;
        }

        private static bool Ignored(Collider a, Collider b)
        {
            return s_Ignored[a.gameObject.layer, b.gameObject.layer];
        }

        // Enabled colliders of active scene objects.
        private static List<Collider> LiveColliders()
        {
            return new List<Collider>(Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.enabled));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            // The distance is measured to the collider's axis-aligned box, not to its real shape
            // as in Unity.
            return LiveColliders().FindAll(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            // A collider that contains the origin is reported here at distance 0. Unity's raycasts
            // do not hit a collider the ray starts inside.
            return SphereCastAll(origin, 0f, direction, maxDistance);
        }

        // A ray (radius 0) or swept sphere against each collider's box widened by the radius.
        // A collider containing the origin is hit at distance 0.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
        {
            List<RaycastHit> result = new List<RaycastHit>();
            if (direction == Vector3.zero)
            {
                return result.ToArray();
            }
            Ray ray = new Ray(origin, direction);
            foreach (Collider c in LiveColliders())
            {
                Bounds box = c.bounds;
                Bounds wide = box;
                wide.Expand(2f * radius);
                float distance;
                if (wide.IntersectRay(ray, out distance) && distance <= maxDistance)
                {
                    Vector3 centerAt = ray.GetPoint(distance);
                    result.Add(new RaycastHit { collider = c, point = radius > 0f ? box.ClosestPoint(centerAt) : centerAt, distance = distance });
                }
            }
            return result.ToArray();
        }

        // ---- Simulation (driven by Host.Step) ----

        internal static void ResetAll()
        {
            s_Ignored = new bool[32, 32];
            s_Contacts.Clear();
        }

        internal static void Simulate(float dt)
        {
            List<Collider> colliders = LiveColliders();
            // The rigidbody each collider belongs to, by index.
            Rigidbody[] owners = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();

            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic)
                {
                    continue;
                }
                if (body.useGravity)
                {
                    body.velocity += new Vector3(0f, -9.81f, 0f) * dt;
                }
                body.velocity *= 1f / (1f + body.drag * dt);
                body.transform.position = body.transform.position + body.velocity * dt;
                float speed = body.angularVelocity.magnitude;
                if (speed > 0f)
                {
                    Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, body.angularVelocity / speed);
                    body.transform.rotation = turn * body.transform.rotation;
                }
                PushOut(body, colliders, owners, dt);
            }

            UpdateContacts(colliders, owners);
        }

        // Resolves the deepest overlap first (by volume), then looks again, so a body sliding over
        // a seam between two boxes is lifted by the one it stands on rather than stopped by the edge
        // of the next. A body pushed up out of what it rests on feels friction.
        private static void PushOut(Rigidbody body, List<Collider> colliders, Rigidbody[] owners, float dt)
        {
            bool grounded = false;
            for (int iteration = 0; iteration < 8; iteration++)
            {
                float bestVolume = 0f;
                int bestAxis = -1;
                float bestDepth = 0f;
                float bestSign = 0f;
                for (int m = 0; m < colliders.Count; m++)
                {
                    Collider mine = colliders[m];
                    if (mine.isTrigger || !ReferenceEquals(owners[m], body))
                    {
                        continue;
                    }
                    Bounds a = mine.bounds;
                    for (int o = 0; o < colliders.Count; o++)
                    {
                        Collider other = colliders[o];
                        if (other.isTrigger || ReferenceEquals(owners[o], body) || Ignored(mine, other))
                        {
                            continue;
                        }
                        Bounds b = other.bounds;
                        int axis = -1;
                        float least = float.PositiveInfinity;
                        float volume = 1f;
                        for (int i = 0; i < 3 && volume > 0f; i++)
                        {
                            float overlap = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                            volume = overlap > 1e-6f ? volume * overlap : 0f;
                            if (overlap < least)
                            {
                                least = overlap;
                                axis = i;
                            }
                        }
                        if (volume > bestVolume)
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
                    break;
                }
                Vector3 move = Vector3.zero;
                move[bestAxis] = bestSign * bestDepth;
                // Only this body is moved out. The other collider stays put even when it has a
                // Rigidbody of its own, whereas Unity separates both bodies by their masses.
                body.transform.position = body.transform.position + move;
                Vector3 v = body.velocity;
                v[bestAxis] = 0f;
                body.velocity = v;
                grounded |= bestAxis == 1 && bestSign > 0f;
            }
            // sharedMaterial is never read during the step, so every resting body gets the same
            // friction. Unity combines the materials of both colliders.
            if (grounded)
            {
                // The default material's friction (dynamic 0.6) slows a body on what it rests on.
                Vector3 slide = Vector3.MoveTowards(new Vector3(body.velocity.x, 0f, body.velocity.z), Vector3.zero, 0.6f * 9.81f * dt);
                body.velocity = new Vector3(slide.x, body.velocity.y, slide.z);
            }
        }

        private static bool Touching(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
            {
                if (a.min[i] > b.max[i] + 1e-4f || b.min[i] > a.max[i] + 1e-4f)
                {
                    return false;
                }
            }
            return true;
        }

        private static void UpdateContacts(List<Collider> colliders, Rigidbody[] owners)
        {
            List<Contact> current = new List<Contact>();
            List<Contact> entered = new List<Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    // Each pair once: from the side with a body, or the lower index when both have one.
                    if (j == i || owners[i] == null || (owners[j] != null && (j < i || ReferenceEquals(owners[i], owners[j]))))
                    {
                        continue;
                    }
                    if (Ignored(a, b) || !Touching(a.bounds, b.bounds))
                    {
                        continue;
                    }
                    Contact contact = s_Contacts.Find(k => (ReferenceEquals(k.a, a) && ReferenceEquals(k.b, b)) || (ReferenceEquals(k.a, b) && ReferenceEquals(k.b, a)));
                    if (contact == null)
                    {
                        contact = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                        entered.Add(contact);
                    }
                    current.Add(contact);
                }
            }

            List<Contact> exited = s_Contacts.FindAll(k => !current.Contains(k));
            s_Contacts = current;

            // Only trigger exits are sent. This stub never sends OnCollisionExit or any Stay
            // message, both of which Unity sends.
            foreach (Contact contact in exited)
            {
                if (contact.trigger)
                {
                    SendBoth(contact, "OnTriggerExit");
                }
            }
            foreach (Contact contact in entered)
            {
                SendBoth(contact, contact.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
            }
        }

        // Each side gets the other collider (or a Collision about it). Nothing is said about a
        // collider that is gone.
        private static void SendBoth(Contact contact, string method)
        {
            Collider a = contact.a;
            Collider b = contact.b;
            if (a == null || b == null)
            {
                return;
            }
            Host.Send(a.gameObject, method, contact.trigger ? b : (object)new Collision { collider = b });
            if (a != null && b != null)
            {
                Host.Send(b.gameObject, method, contact.trigger ? a : (object)new Collision { collider = a });
            }
        }
    }
}
