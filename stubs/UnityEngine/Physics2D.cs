// Stand-in for Unity's 2D physics: box colliders (shape and trigger flag) and the ray query the mods
// make; no simulation.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        public bool isTrigger { get; set; }

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public override Bounds bounds => new(transform.position + offset, size);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Vector2 point { get; internal set; }

        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics2D
    {
        /// <summary>Straight down from the origin, the way the mods cast: the nearest enabled collider on a
        /// layer of the mask whose box spans the origin's x and whose top is within the distance below.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                var b = c.bounds;
                var top = Mathf.Min(origin.y, b.max.y);
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0 || origin.x < b.min.x || origin.x > b.max.x ||
                    b.min.y > origin.y || origin.y - top > distance || hit.collider && top <= hit.point.y)
                    continue;
                hit = new RaycastHit2D { collider = c, point = new Vector2(origin.x, top) };
            }
            return hit;
        }
    }
}
