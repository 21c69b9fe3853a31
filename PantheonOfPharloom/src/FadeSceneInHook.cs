/*
 * Uses a Harmony prefix on GameManager.FadeSceneIn to turn the game's scene fade-in off by
 * default. ForceCall clears the flag for one call so the original method runs, then sets it again.
 * Init must run before any of this takes effect, and Unload removes only this Harmony id's
 * patches.
 */
using System.Reflection;
using HarmonyLib;

namespace PantheonOfPharloom;

public static class FadeSceneInHook
{
    private static Harmony _hook;
    private static bool _enabled = true;

    public static void Init()
    {
        _hook = new Harmony("soltetro.pop.FadeSceneIn");
        _hook.Patch(typeof(GameManager).GetMethod("FadeSceneIn", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
            prefix: typeof(FadeSceneInHook).GetMethod("FadeSceneInDetour", BindingFlags.Static | BindingFlags.NonPublic));
    }

    public static void SetEnabled(bool enabled)
    {
        _enabled = enabled;
    }

    /// <summary>
    /// Harmony skips the original method when a prefix returns false. So while _enabled is true the
    /// fade-in is skipped, and while it is false the fade-in runs.
    /// </summary>
    private static bool FadeSceneInDetour()
    {
        if (!_enabled)
        {
            PopLogger.Log("[FadeSceneInHook] Forcing fade-in.");
        }
        else
        {
            PopLogger.Log("[FadeSceneInHook] Skipping fade-in.");
        }

        return !_enabled;
    }

    public static void ForceCall()
    {
        SetEnabled(false);
        GameManager.instance.FadeSceneIn();
        SetEnabled(true);
    }

    public static void Unload()
    {
        if (_hook != null)
        {
            _hook.UnpatchAll(_hook.Id);
            _hook = null;
        }
    }
}
