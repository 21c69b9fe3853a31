/*
 * Plugin entry point that publishes its logger and config as statics for the other classes, then
 * applies the Harmony patches; a failure in these steps is logged instead of thrown.
 */
using System;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace AfterimageMod;

[BepInPlugin("AfterimageMod", "Afterimage Mod", "1.0.3")]
public class Plugin : BaseUnityPlugin
{
    public static ManualLogSource GlobalLogger;

    public static ModConfig GlobalConfig;

    private void Awake()
    {
        try
        {
            GlobalLogger = Logger;
            GlobalConfig = new ModConfig(Config);
            new Harmony("AfterimageMod").CreateClassProcessor(typeof(Patch)).Patch();
        }
        catch (Exception e)
        {
            Logger.LogError(e);
        }
    }
}
