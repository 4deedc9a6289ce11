// Stand-in for the Unity engine: 2D colliders as axis-aligned boxes, bodies, overlap queries and trigger
// messages. Not the engine's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public struct ContactFilter2D
    {
        public ContactFilter2D NoFilter() => new ContactFilter2D();
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        // Mass 1.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => InParents<Rigidbody2D>();

        internal virtual IEnumerable<Rect> Boxes() => Enumerable.Empty<Rect>();

        internal bool Touches(IEnumerable<Rect> boxes) => Physics2D.Overlap(Boxes(), boxes);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        // Counts only as part of a composite on its object or an ancestor, if any.
        internal CompositeCollider2D Composite => InParents<CompositeCollider2D>();

        // Scaled by the local scales up the parents; rotation and z are ignored.
        internal override IEnumerable<Rect> Boxes()
        {
            Vector2 scale = Vector2.one;
            for (Transform t = transform; t is not null; t = t.Parent)
            {
                scale = new Vector2(scale.x * t.localScale.x, scale.y * t.localScale.y);
            }

            Vector2 centre = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
            Vector2 extent = new Vector2(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y));
            yield return new Rect(centre.x - extent.x / 2, centre.y - extent.y / 2, extent.x, extent.y);
        }
    }

    public class CompositeCollider2D : Collider2D
    {
        /// <summary>
        /// Empty here, unlike Unity, which rebuilds the geometry. The composite's boxes are read
        /// afresh from its box colliders on each query anyway.
        /// </summary>
        public void GenerateGeometry()
        {
        }

        internal override IEnumerable<Rect> Boxes() => EngineLoop.Components.OfType<BoxCollider2D>()
            .Where(b => b.IsActiveAndEnabled && b.Composite == this).SelectMany(b => b.Boxes()).ToList();
    }

    public static class Physics2D
    {
        // Trigger pairs touching after the last step, by collider ids.
        internal static readonly Dictionary<(int, int), (Collider2D a, Collider2D b)> Touching =
            new Dictionary<(int, int), (Collider2D a, Collider2D b)>();

        /// <summary>
        /// The angle is ignored, so the query box is always axis-aligned, unlike Unity, which
        /// rotates it.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            var box = new[] { new Rect(point.x - size.x / 2, point.y - size.y / 2, size.x, size.y) };
            return Colliders().Where(c => c.Touches(box)).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results)
        {
            Collider2D[] found = OverlapBoxAll(point, size, angle);
            int count = System.Math.Min(found.Length, results.Length);
            System.Array.Copy(found, results, count);
            return count;
        }

        /// <summary>
        /// The contact filter is ignored and every touching collider but the given one is returned,
        /// whereas Unity applies the filter's settings.
        /// </summary>
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            List<Rect> boxes = collider.Boxes().ToList();
            results.AddRange(Colliders().Where(c => c != collider && c.Touches(boxes)));
            return results.Count;
        }

        internal static bool Overlap(IEnumerable<Rect> a, IEnumerable<Rect> b) => a.Any(x => b.Any(y => Overlap(x, y)));

        internal static bool Overlap(Rect a, Rect b) =>
            a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height;

        // Enabled colliders on active live objects; boxes inside a composite only count through it.
        private static List<Collider2D> Colliders() => EngineLoop.Components.OfType<Collider2D>()
            .Where(c => c.IsActiveAndEnabled && !(c is BoxCollider2D box && box.Composite != null)).ToList();

        // One fixed step: bodies move, then trigger messages for pairs in different root hierarchies.
        internal static void Step()
        {
            foreach (Rigidbody2D body in EngineLoop.Components.OfType<Rigidbody2D>().ToList())
            {
                if (body.gameObject.activeInHierarchy)
                {
                    // Bodies move only by their velocity here, with no gravity or drag, unlike
                    // Unity's Rigidbody2D.
                    body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                }
            }

            List<Collider2D> colliders = Colliders();
            // Each collider's boxes once a step, not once a pair.
            List<List<Rect>> boxes = colliders.Select(c => c.Boxes().ToList()).ToList();
            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // No Rigidbody2D is needed on either collider for trigger messages here,
                    // unlike Unity, which sends them only when at least one of the pair has one.
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && Overlap(boxes[i], boxes[j]))
                    {
                        now[a.Id < b.Id ? (a.Id, b.Id) : (b.Id, a.Id)] = (a, b);
                    }
                }
            }

            foreach (var (key, (a, b)) in now)
            {
                string message = Touching.ContainsKey(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(a, b, message);
                Send(b, a, message);
            }

            foreach (var (_, (a, b)) in Touching.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                Send(a, b, "OnTriggerExit2D");
                Send(b, a, "OnTriggerExit2D");
            }

            Touching.Clear();
            foreach (var pair in now)
            {
                Touching[pair.Key] = pair.Value;
            }
        }

        // To the collider's own object, and to its body's object when that is another one.
        private static void Send(Collider2D to, Collider2D other, string message)
        {
            if (!to.IsLive)
            {
                return;
            }

            SendTo(to.gameObject, other, message);
            Rigidbody2D body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
            {
                SendTo(body.gameObject, other, message);
            }
        }

        private static void SendTo(GameObject target, Collider2D other, string message)
        {
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                var method = EngineLoop.Method(behaviour.GetType(), message, typeof(Collider2D));
                if (method != null)
                {
                    EngineLoop.Call(behaviour, method, other);
                }
            }
        }
    }
}
