// Stand-in for the game's pop-up message (an icon and a text) in the corner of the screen.
using UnityEngine;

public struct UIMsgDisplay
{
    public string Name;

    public Sprite Icon;

    public float IconScale;

    public Object RepresentingObject;
}

public class CollectableUIMsg : MonoBehaviour
{
    public UIMsgDisplay Display;

    public static CollectableUIMsg Spawn(UIMsgDisplay display)
    {
        var msg = new GameObject("CollectableUIMsg").AddComponent<CollectableUIMsg>();
        msg.Display = display;
        return msg;
    }
}
