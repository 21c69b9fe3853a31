using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mods.Tests;

/// <summary>Starts the game anew for a test: a fresh game folder, then the plug-ins loaded by the
/// same loader code the Host uses. The log the plug-ins write is kept in Log.</summary>
public static class TestGame
{
    private static readonly Assembly[] Plugins = Chainloader.PluginAssemblies(AppContext.BaseDirectory).ToArray();
    private static StringWriter _log = new();

    public static string Root { get; private set; }

    public static string PluginPath => Path.Combine(Root, "BepInEx", "plugins");

    public static string ConfigPath => Path.Combine(Root, "BepInEx", "config");

    public static string Log => _log.ToString();

    /// <summary>prepare runs on the new game folder before the plug-ins load (data and config files).</summary>
    public static GameObject Start(Action<string> prepare = null)
    {
        Engine.Reset();
        PlayerData.instance = new PlayerData();
        new Harmony("Mods.Tests").UnpatchAll();
        Root = Path.Combine(Path.GetTempPath(), "mods-tests", Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "BepInEx"), "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(Root, Path.GetRelativePath(AppContext.BaseDirectory, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Directory.CreateDirectory(PluginPath);
        Directory.CreateDirectory(ConfigPath);
        prepare?.Invoke(Root);
        _log = new StringWriter();
        Console.SetOut(_log);
        return Chainloader.Start(Root, Plugins);
    }

    /// <summary>The header of a PNG image of that size, which is all the engine stand-in reads, then a tag byte.</summary>
    public static byte[] Png(int width, int height, byte tag = 0)
    {
        var png = new byte[34];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
        BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
        png[24] = 8;
        png[25] = 6;
        png[33] = tag;
        return png;
    }

    public static T Plugin<T>() => UnityEngine.Object.FindObjectsOfType<BepInEx.BaseUnityPlugin>().OfType<T>().Single();
}
