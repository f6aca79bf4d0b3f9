// Stand-in for UnityEngine's Rigidbody2D, Collider2D (Box, Polygon, Edge) and Joint2D
// (Distance, Target) (Unity is not available here). They hold their values; nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        bool m_Simulated = true;
        public bool simulated { get => m_Simulated; set { m_Simulated = value; if (!value) Physics2D.EndContacts(c => c.attachedRigidbody == this); } }
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float gravityScale = 1;
        public Vector2 centerOfMass;
        public RigidbodyConstraints2D constraints;

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        // Without a simulation the body's pose is its Transform's.
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }

        /// <summary>A force over this step changes the velocity of a simulated dynamic body; nothing moves it.</summary>
        public void AddForce(Vector2 force)
        {
            if (simulated && bodyType == RigidbodyType2D.Dynamic && mass > 0)
                velocity += force / mass * Time.deltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        /// <summary>The nearest Rigidbody2D on this object or up its parents.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The shape's outline in local space (before offset).</summary>
        internal virtual Vector2[] Outline() => new Vector2[0];

        /// <summary>World axis-aligned bounds of the shape, through the Transform's position, rotation and scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2[] pts = Outline();
                var b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
                for (int i = 0; i < pts.Length; i++)
                {
                    Vector3 p = transform.TransformPoint(pts[i] + offset);
                    if (i == 0) b = new Bounds(p, Vector3.zero); else b.Encapsulate(p);
                }
                return b;
            }
        }

        /// <summary>The colliders in an open contact with this one.</summary>
        public int GetContacts(Collider2D[] results)
        {
            int n = 0;
            foreach (var k in OpenContacts())
                if (n < results.Length) results[n++] = k.Other(this);
            return n;
        }

        /// <summary>The contact points of this collider's open collisions (triggers have none).</summary>
        public int GetContacts(ContactPoint2D[] results)
        {
            int n = 0;
            foreach (var k in OpenContacts())
                if (!k.trigger && n < results.Length) results[n++] = Physics2D.ContactFor(k, this);
            return n;
        }

        List<Contact2D> OpenContacts() => Physics2D.contacts.FindAll(k => k.a == this || k.b == this);

        /// <summary>
        /// Sweeps these bounds along direction and returns the colliders met, nearest first (not this
        /// collider, not those of the same Rigidbody2D, not on layers set to ignore this one's).
        /// </summary>
        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            direction = direction.normalized;
            Bounds me = bounds;
            Rigidbody2D myBody = attachedRigidbody;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Physics2D.LiveColliders())
            {
                if (c == this || (myBody != null && c.attachedRigidbody == myBody)) continue;
                if (Physics2D.GetIgnoreLayerCollision(gameObject.layer, c.gameObject.layer)) continue;
                Bounds b = c.bounds;
                if (Physics2D.SlabCast(me.center, direction, distance, b.min - me.extents, b.max + me.extents, out float t, out Vector2 n))
                {
                    Vector2 moved = (Vector2)me.center + direction * t;
                    Vector2 point = new Vector2(Mathf.Clamp(moved.x, b.min.x, b.max.x), Mathf.Clamp(moved.y, b.min.y, b.max.y));
                    hits.Add(new RaycastHit2D { collider = c, distance = t, point = point, normal = t == 0 ? -direction : n });
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        /// <summary>Each frame: OnTriggerStay2D for open trigger contacts.</summary>
        internal override void EngineUpdate()
        {
            foreach (var k in Physics2D.contacts.ToArray())
                if (k.trigger && (k.a == this || k.b == this) && Physics2D.contacts.Contains(k))
                    Physics2D.Send(k, this, null);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] Outline() => new[]
        {
            new Vector2(-size.x / 2, -size.y / 2), new Vector2(size.x / 2, -size.y / 2),
            new Vector2(size.x / 2, size.y / 2), new Vector2(-size.x / 2, size.y / 2)
        };
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2[] Outline() => points ?? new Vector2[0];
    }

    public class EdgeCollider2D : Collider2D { }

    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();

        /// <summary>No simulation, so no force acts through the joint.</summary>
        public Vector2 reactionForce => Vector2.zero;
    }

    public class DistanceJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public float distance = 1;
    }

    public class TargetJoint2D : Joint2D
    {
        Vector2 m_target;

        /// <summary>
        /// The world point the body is pulled to. With no simulation the pull is taken as complete:
        /// setting it moves an enabled joint's simulated dynamic body there at once (z kept).
        /// </summary>
        public Vector2 target
        {
            get => m_target;
            set
            {
                m_target = value;
                Rigidbody2D rb = attachedRigidbody;
                if (isActiveAndEnabled && rb != null && rb.simulated && rb.bodyType == RigidbodyType2D.Dynamic)
                    transform.position = new Vector3(value.x, value.y, transform.position.z);
            }
        }
    }
}
