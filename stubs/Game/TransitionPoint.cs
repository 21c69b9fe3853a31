// Stand-in for the game's scene gates: the edges and doors a hero enters a room by. The side a gate
// sits on comes from its name (left1, right2, top1, bot1, door1), as the game names them.
using System.Collections.Generic;
using GlobalEnums;
using UnityEngine;

public class TransitionPoint : MonoBehaviour
{
    public static List<TransitionPoint> TransitionPoints { get; } = new();

    public Vector2 entryOffset;

    private void Awake()
    {
        TransitionPoints.Add(this);
    }

    private void OnDestroy()
    {
        TransitionPoints.Remove(this);
    }

    public GatePosition GetGatePosition() =>
        name.StartsWith("left") ? GatePosition.left :
        name.StartsWith("right") ? GatePosition.right :
        name.StartsWith("top") ? GatePosition.top :
        name.StartsWith("bot") ? GatePosition.bottom :
        name.StartsWith("door") ? GatePosition.door : GatePosition.unknown;
}
