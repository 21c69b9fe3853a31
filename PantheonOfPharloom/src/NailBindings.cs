/*
 * Binding that switches the bound-nail hooks on or off and records in Active whether it is
 * applied; the multiplier is fixed at construction and exposed read-only.
 */
using HutongGames.PlayMaker;
using TeamCherry.NestedFadeGroup;
using TMProOld;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace PantheonOfPharloom;

public class NailBindings : IBindings
{
    private float _multiplier;

    public NailBindings(float multiplier)
    {
        _multiplier = multiplier;
    }

    public float Multiplier => _multiplier;

    public bool Active { get; private set; }

    public void ApplyBindings()
    {
        Hooks.EnableBoundNail();
        Active = true;
    }

    public void RestoreBindings()
    {
        Hooks.DisableBoundNail();
        Active = false;
    }
}
