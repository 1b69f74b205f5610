// Stand-in for Unity's 2D physics: circle/box colliders overlap-tested each frame to send OnCollision*2D/OnTrigger*2D, Rigidbody2D moved by its velocity; no forces or bouncing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public ContactPoint2D[] contacts;
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public class Rigidbody2D : Component
    {
        static Rigidbody2D() => Physics2D.Hook();
        public float mass = 1;
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] public float angularVelocity;

        /// <summary>
        /// The change goes into velocity at once, scaled by Time.deltaTime in Force mode, rather
        /// than at the next physics step as in Unity.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force * ((mode == ForceMode2D.Impulse ? 1 : Time.deltaTime) / mass);
    }

    // World shape: a circle of radius h.x, or an axis-aligned box of half extents h.
    internal struct Shape
    {
        public Vector2 c, h;
        public bool round;
    }

    public abstract class Collider2D : Behaviour
    {
        static Collider2D() => Physics2D.Hook();
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal abstract Shape World();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape World()
        {
            var s = transform.lossyScale;
            var r = radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.y));
            return new Shape { c = transform.TransformPoint(offset), h = new Vector2(r, r), round = true };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Shape World()
        {
            var s = transform.lossyScale;
            // Takes scale but not rotation, so a rotated box keeps axis-aligned extents, unlike
            // Unity, which turns the box with its Transform.
            return new Shape { c = transform.TransformPoint(offset), h = new Vector2(size.x * MathF.Abs(s.x), size.y * MathF.Abs(s.y)) / 2 };
        }
    }

    public static class Physics2D
    {
        // Pairs in contact after the last step, and whether the pair is a trigger contact.
        static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

        static Physics2D()
        {
            Engine.FixedStep += Step;
            Engine.Cleared += () => touching.Clear();
        }
        internal static void Hook() { }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            var q = new Shape { c = point, h = new Vector2(radius, radius), round = true };
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && Touch(c.World(), q, out _, out _)).ToArray();
        }

        // Whether a and b overlap; point lies in the overlap, normal points from b toward a.
        static bool Touch(Shape a, Shape b, out Vector2 point, out Vector2 normal)
        {
            var d = a.c - b.c;
            if (a.round && b.round)
            {
                normal = d.magnitude > 0 ? d.normalized : Vector2.up;
                point = (a.c - normal * a.h.x + b.c + normal * b.h.x) / 2;
                return d.magnitude < a.h.x + b.h.x;
            }
            if (a.round != b.round)
            {
                var (circle, box, sign) = a.round ? (a, b, 1f) : (b, a, -1f);
                var q = new Vector2(Math.Clamp(circle.c.x, box.c.x - box.h.x, box.c.x + box.h.x), Math.Clamp(circle.c.y, box.c.y - box.h.y, box.c.y + box.h.y));
                var away = circle.c - q;
                if (away.magnitude > 0)
                {
                    normal = away.normalized * sign;
                    point = q;
                    return away.magnitude < circle.h.x;
                }
            }
            // Boxes, or a circle whose centre is inside the box: separate along the axis of least overlap.
            float ox = a.h.x + b.h.x - MathF.Abs(d.x), oy = a.h.y + b.h.y - MathF.Abs(d.y);
            normal = ox < oy ? new Vector2(d.x < 0 ? -1 : 1, 0) : new Vector2(0, d.y < 0 ? -1 : 1);
            point = new Vector2((MathF.Max(a.c.x - a.h.x, b.c.x - b.h.x) + MathF.Min(a.c.x + a.h.x, b.c.x + b.h.x)) / 2,
                (MathF.Max(a.c.y - a.h.y, b.c.y - b.h.y) + MathF.Min(a.c.y + a.h.y, b.c.y + b.h.y)) / 2);
            return ox > 0 && oy > 0;
        }

        static void Step()
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // Moves by velocity alone with no gravity, unlike Unity, where a dynamic body also
                // falls according to its gravity scale.
                rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
                if (rb.angularVelocity != 0) rb.transform.Rotate(Vector3.forward * (rb.angularVelocity * Time.deltaTime), Space.World);
            }

            var cs = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            var shapes = cs.Select(c => c.World()).ToArray();
            var bodies = cs.Select(c => c.attachedRigidbody).ToArray();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var sends = new List<(Collider2D a, Collider2D b, bool trigger, string phase, Vector2 point, Vector2 normal)>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    // Unity reports contacts only when a Rigidbody2D is involved, and never inside one body.
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
                    if (!Touch(shapes[i], shapes[j], out var p, out var n)) continue;
                    var key = touching.ContainsKey((cs[j], cs[i])) ? (cs[j], cs[i]) : (cs[i], cs[j]);
                    if (key.Item1 != cs[i]) n *= -1;
                    bool trigger = cs[i].isTrigger || cs[j].isTrigger;
                    now[key] = trigger;
                    sends.Add((key.Item1, key.Item2, trigger, touching.ContainsKey(key) ? "Stay" : "Enter", p, n));
                }
            foreach (var pair in touching)
                if (!now.ContainsKey(pair.Key)) sends.Add((pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit", default, default));
            touching = now;

            foreach (var s in sends)
            {
                Notify(s.a, s.b, s.trigger, s.phase, s.point, s.normal);
                Notify(s.b, s.a, s.trigger, s.phase, s.point, s.normal * -1);
            }
        }

        // Tells self's object (and its Rigidbody2D's object, if another) about other; normal points from other toward self.
        static void Notify(Collider2D self, Collider2D other, bool trigger, string phase, Vector2 point, Vector2 normal)
        {
            if (!self || !other || !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? other : new Collision2D
            {
                collider = other,
                rigidbody = other.attachedRigidbody,
                contacts = phase == "Exit" ? new ContactPoint2D[0] : new[] { new ContactPoint2D { point = point, normal = normal } },
            };
            var method = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            self.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
