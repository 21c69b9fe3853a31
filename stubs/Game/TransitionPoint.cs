// Stand-in for the game's scene gates: while active they are listed, and the hero entering an
// open one leaves for its target scene and entry gate.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransitionPoint : MonoBehaviour
{
    public static List<TransitionPoint> TransitionPoints = new();

    public string targetScene;
    public string entryPoint;
    public bool activated = true;

    public event Action OnBeforeTransition;

    public Collider2D collider => GetComponent<Collider2D>();

    private void OnEnable() => TransitionPoints.Add(this);

    private void OnDisable() => TransitionPoints.Remove(this);

    /// <summary>The hero walks in: a gate switched off or made solid keeps it out.</summary>
    public void OnTriggerEnter2D(Collider2D movingObj)
    {
        if (!activated || collider != null && !collider.isTrigger) return;
        OnBeforeTransition?.Invoke();
        GameManager.instance.BeginSceneTransition(new GameManager.SceneLoadInfo { SceneName = targetScene, EntryGateName = entryPoint });
    }
}
