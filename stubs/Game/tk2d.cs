// Stand-in for the game's 2D Toolkit sprite and camera components.
using UnityEngine;

public class tk2dSpriteCollectionData : Object
{
}

public class tk2dSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData Collection { get; private set; }

    public int spriteId { get; private set; }

    public Vector3 scale { get; set; } = Vector3.one;

    public bool FlipX { get; set; }

    public Color color { get; set; } = Color.white;

    /// <summary>
    /// Only records both values, with no sprite mesh rebuilt, unlike 2D Toolkit.
    /// </summary>
    public void SetSprite(tk2dSpriteCollectionData collection, int id)
    {
        Collection = collection;
        spriteId = id;
    }
}

public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor { get; set; } = 1f;
}
