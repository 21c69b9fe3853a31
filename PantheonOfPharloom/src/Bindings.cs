/*
 * Static holders for the current health, silk, nail, skill and tool binding objects, constructed
 * with 4, 9 and 0.6 for the first three, and Reset rebuilds all five with the same values.
 * HudCanvas looks up the HUD canvas under the HUD camera each time it is read.
 */
using UnityEngine;

namespace PantheonOfPharloom;

public static class Bindings
{
    public static Transform HudCanvas =>
        GameCameras.instance.hudCamera.transform.Find("In-game/Anchor TL/Hud Canvas Offset/Hud Canvas");

    public static HealthBindings HealthBindings = new(4);
    public static SilkBindings SilkBindings = new(9);
    public static NailBindings NailBindings = new(0.6f);
    public static SkillBindings SkillBindings = new();
    public static ToolBindings ToolBindings = new();

    private static void Reset()
    {
        HealthBindings = new HealthBindings(4);
        SilkBindings = new SilkBindings(9);
        NailBindings = new NailBindings(0.6f);
        SkillBindings = new SkillBindings();
        ToolBindings = new ToolBindings();
    }
}
