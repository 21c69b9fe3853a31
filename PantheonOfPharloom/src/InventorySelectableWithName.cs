using UnityEngine;

namespace PantheonOfPharloom;

/// <summary>
/// An inventory selectable that carries its own name, description and cursor colour.
/// </summary>
public class InventorySelectableWithName : InventoryItemSelectableDirectional
{
    public string displayName;
    public string description;
    public Color cursorGlow;

    public virtual string DisplayName => displayName;
}
