/*
 * Exercises the SilksongZoom plugin through the test game. One test checks that the configured
 * ZoomLevel reaches the tk2d camera and two named cameras, capped at 3. The other drives the
 * plugin's editor window and checks the live value, the reset button and the written file.
 */
using System.IO;
using BepInEx;
using UnityEngine;
using Xunit;

namespace Mods.Tests;

public class SilksongZoomTests
{
    private static string Cfg => Path.Combine(TestGame.ConfigPath, "SilksongZoom.cfg");

    [Fact]
    public void TheConfiguredZoomReachesTheCamerasClampedToThree()
    {
        // The file is written from the start callback, so the plugin sees ZoomLevel 2 rather than
        // the default 1.
        TestGame.Start(root => File.WriteAllText(Cfg, "[General]\nZoomLevel = 2\n"));
        var cam = new GameObject("tk2dCamera").AddComponent<tk2dCamera>();
        var blur = new GameObject("BlurCamera").AddComponent<Camera>();
        var darkness = new GameObject("Darkness Camera").AddComponent<Camera>();
        Engine.Run(2f);
        Assert.Equal(2f, cam.ZoomFactor);
        // Both 12 × 2 and, after the clamp, 8 × 3 give 24, so the blur field of view is expected
        // to shrink in inverse proportion to the zoom.
        Assert.Equal(12f, blur.fieldOfView);
        Assert.Equal(24.5f, darkness.fieldOfView);

        // Bind on an already bound section and key returns the plugin's own entry, so setting 5
        // changes its live value and the default 1 is ignored.
        TestGame.Plugin<SilksongZoom.SilksongZoom>().Config.Bind("General", "ZoomLevel", 1f).Value = 5f;
        Engine.Frame();
        Assert.Equal(3f, cam.ZoomFactor);
        Assert.Equal(8f, blur.fieldOfView);
    }

    [Fact]
    public void TheMenuWindowEditsTheZoomInTheFile()
    {
        TestGame.Start();
        var zoom = TestGame.Plugin<SilksongZoom.SilksongZoom>().Config.Bind("General", "ZoomLevel", 1f);
        PluginLoader.OpenEditor("SilksongZoom");
        GUI.SetSlider(0, 2.5f);
        Engine.Frame();
        Assert.Equal(2.5f, zoom.Value);

        GUI.Click("Reset to Default (1.00)");
        Engine.Frame();
        Assert.Equal(1f, zoom.Value);

        GUI.SetSlider(0, 0.5f);
        Engine.Frame();
        // The file already holds the new value before Close / Save is pressed.
        Assert.Contains("ZoomLevel = 0.5", File.ReadAllText(Cfg));
        GUI.Click("Close / Save");
        Engine.Frame();
        Engine.Frame();
        Assert.Empty(GUI.Texts);
    }
}
