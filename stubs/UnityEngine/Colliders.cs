// Stand-in for the Unity engine's 2D colliders: their shape and trigger flag, no physics.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new(1f, 1f);
    }
}
