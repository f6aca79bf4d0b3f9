// Stand-in for UnityEngine's 2D physics queries and contacts: Physics2D, Physics, LayerMask,
// Collision2D, ContactPoint2D, RaycastHit2D (Unity is not available here). Nothing is simulated:
// the host reports contacts through Physics2D.ReportContact.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The layers the game names, at fixed numbers (Unity's built-in ones keep theirs).
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
                                           "Drawing", "OnDraw", "Wall", "TrapDoor" };

        int mask;

        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string name) => Array.IndexOf(names, name);

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    /// <summary>An open contact between two colliders, as the host reported it.</summary>
    internal class Contact2D
    {
        public Collider2D a, b;
        public bool trigger;
        public Vector2 relativeVelocity; // b's velocity relative to a
        public float impulse;

        public Collider2D Other(Collider2D c) => c == a ? b : a;
        public Vector2 VelocityFor(Collider2D c) => c == a ? relativeVelocity : -relativeVelocity;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static readonly List<Contact2D> contacts = new List<Contact2D>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }

        internal static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        internal static bool Live(Collider2D c) => c != null && c.isActiveAndEnabled;

        /// <summary>Ends the open contacts of the colliders that `ends` names (by default those disabled,
        /// deactivated or destroyed), with the exit message to both sides, as Unity's callbacksOnDisable.</summary>
        internal static void EndContacts(Predicate<Collider2D> ends = null)
        {
            ends ??= c => !Live(c);
            foreach (var k in contacts.ToArray())
                if (ends(k.a) || ends(k.b))
                {
                    contacts.Remove(k);
                    Send(k, k.a, false);
                    Send(k, k.b, false);
                }
        }

        /// <summary>
        /// Host side: reports that colliders a and b start (begin) or stop touching. relativeVelocity is
        /// b's velocity relative to a (a sees it as given, b negated); impulse is the contact's normal
        /// impulse. Sends OnTriggerEnter2D/Exit2D (either is a trigger) or OnCollisionEnter2D/Exit2D to
        /// both objects and to the objects of their attached Rigidbody2Ds. A contact between ignored
        /// layers, with a disabled collider, or already open, is dropped as Unity would never report it.
        /// </summary>
        public static void ReportContact(Collider2D a, Collider2D b, bool begin, Vector2 relativeVelocity = default, float impulse = 0)
        {
            var open = contacts.Find(c => (c.a == a && c.b == b) || (c.a == b && c.b == a));
            if (begin)
            {
                if (open != null || !Live(a) || !Live(b) || a == b || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) return;
                open = new Contact2D { a = a, b = b, trigger = a.isTrigger || b.isTrigger, relativeVelocity = relativeVelocity, impulse = impulse };
                contacts.Add(open);
                Send(open, a, true);
                Send(open, b, true);
            }
            else if (open != null)
            {
                contacts.Remove(open);
                open.relativeVelocity = relativeVelocity;
                open.impulse = impulse;
                Send(open, a, false);
                Send(open, b, false);
            }
        }

        /// <summary>Sends the enter/exit/stay message of contact k to self's side.</summary>
        internal static void Send(Contact2D k, Collider2D self, bool? begin)
        {
            Collider2D other = k.Other(self);
            string kind = begin == null ? "Stay2D" : begin.Value ? "Enter2D" : "Exit2D";
            object arg = k.trigger ? (object)other : new Collision2D(self, other, k, begin == true);
            string method = (k.trigger ? "OnTrigger" : "OnCollision") + kind;
            self.gameObject.Message(method, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.Message(method, arg);
        }

        internal static ContactPoint2D ContactFor(Contact2D k, Collider2D self)
        {
            Collider2D other = k.Other(self);
            Bounds s = self.bounds, o = other.bounds;
            Vector2 d = s.center - o.center;
            float ox = s.extents.x + o.extents.x - Math.Abs(d.x), oy = s.extents.y + o.extents.y - Math.Abs(d.y);
            Vector2 normal = oy <= ox ? new Vector2(0, d.y < 0 ? -1 : 1) : new Vector2(d.x < 0 ? -1 : 1, 0);
            Vector3 lo = Max(s.min, o.min), hi = Min(s.max, o.max);
            return new ContactPoint2D
            {
                point = (lo + hi) / 2, normal = normal, relativeVelocity = k.VelocityFor(self),
                normalImpulse = k.impulse, collider = other, otherCollider = self
            };
        }

        static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));

        internal static IEnumerable<Collider2D> LiveColliders()
        {
            foreach (var go in GameObject.all.ToArray())
                if (go != null && go.activeInHierarchy)
                    foreach (var c in go.GetComponents<Collider2D>())
                        if (c.enabled) yield return c;
        }

        /// <summary>Nearest collider on the layers whose axis-aligned bounds the ray meets; a ray that
        /// starts inside a collider hits it at distance 0, as Unity's queriesStartInColliders.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            direction = direction.normalized;
            RaycastHit2D best = default;
            float bestT = float.PositiveInfinity;
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (SlabCast(origin, direction, distance, b.min, b.max, out float t, out Vector2 n) && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = c, distance = t, point = origin + direction * t, normal = t == 0 ? -direction : n };
                }
            }
            return best;
        }

        /// <summary>Ray against an axis-aligned box; t is where it enters (0 when it starts inside).</summary>
        internal static bool SlabCast(Vector2 o, Vector2 d, float maxT, Vector2 min, Vector2 max, out float t, out Vector2 normal)
        {
            float tMin = 0, tMax = maxT;
            normal = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float oi = axis == 0 ? o.x : o.y, di = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi) { t = 0; return false; }
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float sign = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1; }
                if (t1 > tMin) { tMin = t1; normal = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign); }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) { t = 0; return false; }
            }
            t = tMin;
            return true;
        }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D self, Collider2D other, Contact2D k, bool withContacts)
        {
            collider = other;
            otherCollider = self;
            rigidbody = other.attachedRigidbody;
            relativeVelocity = k.VelocityFor(self);
            contacts = withContacts ? new[] { Physics2D.ContactFor(k, self) } : new ContactPoint2D[0];
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody { get; }
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        /// <summary>Points from the other collider toward this one.</summary>
        public Vector2 normal { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public float normalImpulse { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public class PhysicsMaterial2D : Object { }
}
