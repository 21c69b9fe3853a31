/*
 * Describes one boss-rush encounter: its scene, hooks around entering and leaving, how its defeat
 * is detected and how its boss health is scaled.
 */
using System;
using UnityEngine;

namespace PantheonOfPharloom;

public struct Encounter
{
    /// <summary>
    /// A struct with property initializers needs a declared constructor. new Encounter() runs the
    /// defaults below, but default(Encounter) does not.
    /// </summary>
    public Encounter() { }
    public string Name { get; init; }
    public GameManager.SceneLoadInfo SceneInfo { get; init; }
    public Action BeforeEnter { get; init; }
    public Action AfterEnter { get; init; }
    public Action OnExit { get; init; }
    public Action AfterExit { get; init; }
    public bool IsSafe { get; init; }
    public string[] BossPathFromRoot { get; init; } = new string[0];
    public bool SpecialDeath { get; init; }
    public float TransitionDelay { get; init; } = 5F;
    public Vector2? CustomSpawnPoint { get; init; } = null;
    public bool SkipTeleport { get; init; } = false;
    public Action<HealthManager> ScaleHealth { get; init; }
}
