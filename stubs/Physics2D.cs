// Stand-in for the Unity engine's 2D physics: axis-aligned boxes, casts against the colliders of the
// running scene, gravity on dynamic bodies, and trigger messages. Layers come from the project's
// ProjectSettings/TagManager.asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class LayerMask
    {
        static string[] layers;

        static string[] Layers => layers ??= File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
            .SkipWhile(line => line.Trim() != "layers:")
            .Skip(1)
            .TakeWhile(line => line.TrimStart().StartsWith("-"))
            .Select(line => line.Trim().Substring(1).Trim())
            .ToArray();

        /// <summary>
        /// -1 for a name that the project's layers lack.
        /// </summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Layers, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction;
    }

    public enum CollisionDetectionMode2D
    {
        Discrete,
        Continuous,
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public int layerMask;

        public void SetLayerMask(int mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }

        internal bool Accepts(Collider2D collider) =>
            (useTriggers || !collider.isTrigger) && (!useLayerMask || (layerMask & 1 << collider.gameObject.layer) != 0);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 normal;
        public float distance;

        /// <summary>
        /// That of the hit collider's body where it has one, else the collider's own.
        /// </summary>
        public Transform transform => collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 _size = Vector2.one;
        float _edgeRadius;

        public Vector2 size
        {
            get => _size;
            set
            {
                _size = value;
                Host.changes++;
            }
        }

        /// <summary>
        /// Rounds the box and widens it by this much on each side.
        /// </summary>
        public float edgeRadius
        {
            get => _edgeRadius;
            set
            {
                _edgeRadius = value;
                Host.changes++;
            }
        }

        public override Bounds bounds => Bounds.Around(transform, size, edgeRadius);
    }

    /// <summary>
    /// The 3D box collider, which no object here carries.
    /// </summary>
    public class BoxCollider : Component
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        bool _simulated = true;
        public float mass = 1;
        public bool freezeRotation;
        public CollisionDetectionMode2D collisionDetectionMode;
        public PhysicsMaterial2D sharedMaterial;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public bool simulated
        {
            get => _simulated;
            set
            {
                Host.changes += _simulated == value ? 0 : 1;
                _simulated = value;
            }
        }

        public Vector2 worldCenterOfMass => position;

        /// <summary>
        /// Sweeps the body's own solid colliders; they are never hit themselves.
        /// </summary>
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            var active = Physics2D.Active();
            var others = active.Where(c => c.body != this && contactFilter.Accepts(c.collider)).ToList();
            var hits = Physics2D.SolidBoxes(this, active).SelectMany(own => Physics2D.Sweep(own, direction.normalized, distance, others));
            return Physics2D.Fill(hits, results);
        }
    }

    public static class Physics2D
    {
        const float Skin = 1e-4f;

        public static Vector2 gravity = new Vector2(0, -9.81f);

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static List<Entry> active;
        static (int, int) activeAt = (-1, -1);

        /// <summary>
        /// A collider that queries and contacts see, with its world box and its body.
        /// </summary>
        internal struct Entry
        {
            public Collider2D collider;
            public Bounds bounds;
            public Rigidbody2D body;
        }

        internal static List<Entry> Active()
        {
            if (activeAt != (Host.changes, Host.moves))
            {
                colliders.RemoveAll(c => c.IsDestroyed);
                // A disabled collider, one on an inactive object and one whose body isn't simulated are left out.
                active = colliders.Where(c => c.enabled && c.gameObject.IsLive && c.gameObject.activeInHierarchy)
                    .Select(c => (collider: c, body: c.attachedRigidbody))
                    .Where(c => c.body == null || c.body.simulated)
                    .Select(c => new Entry { collider = c.collider, bounds = c.collider.bounds, body = c.body })
                    .ToList();
                activeAt = (Host.changes, Host.moves); 
            }
            return active;
        }

        internal static void Clear()
        {
            colliders.Clear();
            touching.Clear();
        }

        /// <summary>
        /// Every collider that the box touches on its way, nearest first; distance 0 is an overlap test.
        /// </summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance) =>
            Sweep(new Bounds(origin, size), direction.normalized, distance, Active()).OrderBy(hit => hit.distance).ToArray();

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance) =>
            Fill(Sweep(new Bounds(origin, Vector3.zero), direction.normalized, distance, Active().Where(c => contactFilter.Accepts(c.collider))), results);

        /// <summary>
        /// The world boxes of the body's own solid colliders.
        /// </summary>
        internal static IEnumerable<Bounds> SolidBoxes(Rigidbody2D body, List<Entry> active) =>
            active.Where(c => c.body == body && !c.collider.isTrigger).Select(c => c.bounds);

        internal static int Fill(IEnumerable<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            var sorted = hits.OrderBy(hit => hit.distance).Take(results.Length).ToArray();
            sorted.CopyTo(results, 0);
            return sorted.Length;
        }

        internal static IEnumerable<RaycastHit2D> Sweep(Bounds box, Vector2 direction, float distance, IEnumerable<Entry> others)
        {
            foreach (var other in others)
            {
                var at = Sweep(box, direction, distance, other.bounds, out var normal, out _);
                if (at >= 0)
                {
                    yield return new RaycastHit2D { collider = other.collider, normal = normal, distance = at };
                }
            }
        }

        /// <summary>
        /// How far the box moves along direction before it touches the other box, or -1 where it
        /// doesn't within distance. A box already overlapping the other is hit at 0; edges that only
        /// touch don't overlap. The normal is the face that was hit, turned back against the move.
        /// </summary>
        static float Sweep(Bounds box, Vector2 direction, float distance, Bounds other, out Vector2 normal, out bool overlap)
        {
            normal = -direction;
            float enter = 0, exit = float.PositiveInfinity;
            overlap = Axis(box.center.x, box.extents.x, other.center.x, other.extents.x, direction.x, ref enter, ref exit, out var hitX)
                & Axis(box.center.y, box.extents.y, other.center.y, other.extents.y, direction.y, ref enter, ref exit, out var hitY);
            if (overlap)
            {
                return 0;
            }
            normal = hitY ? new Vector2(0, -Mathf.Sign(direction.y)) : hitX ? new Vector2(-Mathf.Sign(direction.x), 0) : normal;
            return distance > 0 && direction != Vector2.zero && enter <= distance && exit > Skin && enter < exit ? enter : -1;
        }

        /// <summary>
        /// One axis of the sweep: whether the box starts inside the other along it, and when it
        /// enters and leaves it; entered tells that this axis set the entry.
        /// </summary>
        static bool Axis(float from, float extent, float center, float otherExtent, float step, ref float enter, ref float exit, out bool entered)
        {
            float reach = extent + otherExtent, low = center - reach, high = center + reach;
            bool within = from > low + Skin && from < high - Skin;
            entered = false;
            if (Math.Abs(step) < 1e-6f)
            {
                exit = within ? exit : -1;
                return within;
            }
            float near = ((step > 0 ? low : high) - from) / step, far = ((step > 0 ? high : low) - from) / step;
            if (near > enter)
            {
                enter = near;
                entered = true;
            }
            exit = Math.Min(exit, far);
            return within;
        }

        /// <summary>
        /// Gravity moves each simulated body that is not kinematic until its solid colliders touch
        /// another solid collider; then the trigger pairs that began or stopped overlapping get their
        /// messages.
        /// </summary>
        internal static void Step()
        {
            var bodies = Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.simulated && !b.isKinematic);
            foreach (var body in bodies)
            {
                body.velocity += gravity * Time.fixedDeltaTime;
                if (Move(body, new Vector2(body.velocity.x * Time.fixedDeltaTime, 0)))
                {
                    body.velocity.x = 0;
                }
                if (Move(body, new Vector2(0, body.velocity.y * Time.fixedDeltaTime)))
                {
                    body.velocity.y = 0;
                }
            }

            var all = Active();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Entry a = all[i], b = all[j];
                    if ((a.collider.isTrigger || b.collider.isTrigger) && (a.body || b.body) && a.body != b.body
                        && Sweep(a.bounds, Vector2.zero, 0, b.bounds, out _, out _) == 0)
                    {
                        now.Add((a.collider, b.collider));
                    }
                }
            }
            foreach (var (a, b) in now.Except(touching).ToList())
            {
                Tell(a, b, "OnTriggerEnter2D");
            }
            foreach (var (a, b) in touching.Except(now).ToList())
            {
                Tell(a, b, "OnTriggerExit2D");
            }
            touching = now;
        }

        static void Tell(Collider2D a, Collider2D b, string message)
        {
            if (a.gameObject)
            {
                Host.SendToObject(a.gameObject, message, b);
            }
            if (b.gameObject)
            {
                Host.SendToObject(b.gameObject, message, a);
            }
        }

        static bool Move(Rigidbody2D body, Vector2 move)
        {
            float distance = move.magnitude;
            if (distance == 0)
            {
                return false;
            }
            var direction = move / distance;
            var all = Active();
            var own = SolidBoxes(body, all).ToList();
            var allowed = distance;
            // A collider that the body already overlaps doesn't hold it.
            foreach (var other in all.Where(c => !c.collider.isTrigger && c.body != body))
            {
                var times = own.Select(box => (at: Sweep(box, direction, distance, other.bounds, out _, out var overlap), overlap)).ToList();
                if (!times.Any(t => t.overlap))
                {
                    allowed = times.Where(t => t.at >= 0).Select(t => t.at).Append(allowed).Min();
                }
            }
            body.position += direction * allowed;
            return allowed < distance;
        }
    }
}
