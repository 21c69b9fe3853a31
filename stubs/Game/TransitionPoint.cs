// Stand-in for the game's scene gates: while active they are listed, and the hero entering an
// open one leaves for its target scene and entry gate. The side a gate sits on comes from its name
// (left1, right2, top1, bot1, door1), as the game names them.
using System;
using System.Collections.Generic;
using GlobalEnums;
using UnityEngine;

public class TransitionPoint : MonoBehaviour
{
    public static List<TransitionPoint> TransitionPoints = new();

    public string targetScene;
    public string entryPoint;
    public bool activated = true;
    public Vector2 entryOffset;

    public event Action OnBeforeTransition;

    public Collider2D collider => GetComponent<Collider2D>();

    private void OnEnable() => TransitionPoints.Add(this);

    private void OnDisable() => TransitionPoints.Remove(this);

    public GatePosition GetGatePosition() =>
        name.StartsWith("left") ? GatePosition.left :
        name.StartsWith("right") ? GatePosition.right :
        name.StartsWith("top") ? GatePosition.top :
        name.StartsWith("bot") ? GatePosition.bottom :
        name.StartsWith("door") ? GatePosition.door : GatePosition.unknown;

    /// <summary>The hero walks in: a gate switched off or made solid keeps it out.</summary>
    public void OnTriggerEnter2D(Collider2D movingObj)
    {
        if (!activated || collider != null && !collider.isTrigger) return;
        OnBeforeTransition?.Invoke();
        GameManager.instance.BeginSceneTransition(new GameManager.SceneLoadInfo { SceneName = targetScene, EntryGateName = entryPoint });
    }
}
