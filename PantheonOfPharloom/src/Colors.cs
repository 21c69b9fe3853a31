/*
 * Shared colours for area themes, disabled items and medal tiers. Colours built with three values
 * get alpha 1.
 */
using UnityEngine;

namespace PantheonOfPharloom;

public static class Colors
{
    public static readonly Color Disable = new(0.5f, 0.5f, 0.5f, 0.75f);

    public static readonly Color Pharloom = new(0.42f, 0.8f, 0.37f);
    public static readonly Color Citadel = new(0.91f, 0.71f, 0.28f);
    public static readonly Color Abyss = new Color(0.48f, 0.30f, 1f, 1);
    public static readonly Color Final = new(1f, 0.94f, 0.66f);

    /// <summary>
    /// The medal tiers reuse the area colours, so Bronze matches Citadel and Gold matches Final.
    /// </summary>
    public static readonly Color Bronze = Citadel;
    public static readonly Color Silver = new Color(0.74f, 0.73f, 0.73f, 1);
    public static readonly Color Gold = Final;
}
