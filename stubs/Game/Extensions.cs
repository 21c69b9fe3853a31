// Stand-in for the game's extension methods on engine types.
using UnityEngine;

public static class TransformExtensions
{
    public static void SetPosition2D(this Transform transform, Vector2 position) =>
        transform.position = new Vector3(position.x, position.y, transform.position.z);

    public static void SetScale2D(this Transform transform, Vector2 scale) =>
        transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
}
