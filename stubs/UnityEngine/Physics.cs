// A plain stand-in for the Unity engine, written from this project's calls: rigidbodies that move by their
// velocity, axis-aligned box colliders, trigger/collision messages and ray casts. There is no solver.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// Velocity only changes what Physics.Step does to the position. There is no gravity, drag
        /// or mass response, unlike Unity, where useGravity is on by default.
        /// </summary>
        public Vector3 velocity;
        public float mass = 1f;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        // The world-space box: its centre and half extents.
        internal abstract void GetBox(out Vector3 centre, out Vector3 half);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override void GetBox(out Vector3 centre, out Vector3 half)
        {
            Vector3 scale = transform.lossyScale;
            centre = transform.TransformPoint(center);
            half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        // A pair of colliders that overlapped in the last step.
        class Contact
        {
            public Collider a, b;
            public bool trigger;
        }

        static List<Contact> _contacts = new List<Contact>();

        internal static void Reset() { _contacts.Clear(); }

        static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca, ha, cb, hb;
            a.GetBox(out ca, out ha);
            b.GetBox(out cb, out hb);
            for (int i = 0; i < 3; i++)
                if (Mathf.Abs(Axis(ca, i) - Axis(cb, i)) >= Axis(ha, i) + Axis(hb, i)) return false;
            return true;
        }

        // The same two colliders, either way round, of the same kind.
        static bool Same(Contact x, Contact y)
        {
            return x.trigger == y.trigger && ((ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b))
                || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a)));
        }

        static void Send(Contact c, string message)
        {
            if (message == "OnCollisionEnter")
            {
                c.a.gameObject.SendMessage(message, new Collision { collider = c.b }, SendMessageOptions.DontRequireReceiver);
                c.b.gameObject.SendMessage(message, new Collision { collider = c.a }, SendMessageOptions.DontRequireReceiver);
                return;
            }
            c.a.gameObject.SendMessage(message, c.b, SendMessageOptions.DontRequireReceiver);
            c.b.gameObject.SendMessage(message, c.a, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Only OnTriggerEnter, OnTriggerStay, OnTriggerExit and OnCollisionEnter are ever sent.
        /// Unity also sends OnCollisionStay and OnCollisionExit, and resolves the overlap so bodies
        /// do not pass through each other.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
                ((Rigidbody)o).transform.position += ((Rigidbody)o).velocity * dt;

            Object[] colliders = Object.FindObjectsOfType(typeof(Collider));
            List<Contact> now = new List<Contact>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = (Collider)colliders[i], b = (Collider)colliders[j];
                    if (a.gameObject == b.gameObject || (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null)
                        || !Overlap(a, b))
                        continue;
                    Contact c = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                    if (!_contacts.Exists(o => Same(o, c))) Send(c, c.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                    if (c.trigger) Send(c, "OnTriggerStay");
                    now.Add(c);
                }

            foreach (Contact old in _contacts)
            {
                if (!now.Exists(c => Same(c, old)) && old.trigger && old.a != null && old.b != null) Send(old, "OnTriggerExit");
            }
            _contacts = now;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider collider = (Collider)o;
                if (collider.gameObject.layer == 2) continue;
                Vector3 centre, half;
                collider.GetBox(out centre, out half);
                // Slab test: the ray's parameter range inside each axis' slab, intersected.
                float enter = float.NegativeInfinity, leave = float.PositiveInfinity;
                bool inside = true, miss = false;
                for (int i = 0; i < 3; i++)
                {
                    float start = Axis(ray.origin, i) - Axis(centre, i), d = Axis(ray.direction, i), h = Axis(half, i);
                    if (Mathf.Abs(start) >= h) inside = false;
                    if (d == 0f)
                    {
                        if (Mathf.Abs(start) > h) miss = true;
                        continue;
                    }
                    float t1 = (-h - start) / d, t2 = (h - start) / d;
                    enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                    leave = System.Math.Min(leave, System.Math.Max(t1, t2));
                }
                if (inside || miss || enter > leave || enter < 0f || enter > nearest) continue;
                nearest = enter;
                hitInfo = new RaycastHit { collider = collider, point = ray.GetPoint(enter), distance = enter };
            }
            return hitInfo.collider != null;
        }
    }
}
