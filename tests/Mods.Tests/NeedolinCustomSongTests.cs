/*
 * Checks that the custom Needolin song mod loads audio files from its plugin folder at start and
 * names each clip with the plugin GUID, a dot and the file name without extension. From the first
 * frame, three Harmony patches swap game clips for these. Each helper triggers one of the three
 * paths and returns the clip name the AudioSource ends up with. Sing plays through
 * StartSyncedAudio, Enter enters a PlayMaker state holding a SetAudioClip action, and Perform
 * starts a HeroPerformanceRegion.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using NeedolinCustomSong;
using UnityEngine;
using Xunit;

namespace Mods.Tests;

public class NeedolinCustomSongTests
{
    private const string Custom = NeedolinCustomSongPlugin.PLUGIN_GUID + ".";

    private static string SongDir => Path.Combine(TestGame.PluginPath, "NeedolinCustomSong");

    private static void Songs(params string[] files)
    {
        Directory.CreateDirectory(SongDir);
        foreach (var file in files)
            File.WriteAllBytes(Path.Combine(SongDir, file), [1, 2, 3]);
    }

    /// <summary>
    /// Counts methods whose Harmony patch info lists the plugin GUID among its owners.
    /// </summary>
    private static int Patched() =>
        Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(NeedolinCustomSongPlugin.PLUGIN_GUID));

    private static string Sing(AudioSource source, string clip)
    {
        OverrideNeedolinLoop.StartSyncedAudio(source, AudioClip.Create(clip));
        return source.clip.name;
    }

    private static string Enter(string state, string clip)
    {
        var go = new GameObject("Hornet");
        var source = go.AddComponent<AudioSource>();
        var fsm = go.AddComponent<PlayMakerFSM>();
        var action = new SetAudioClip { audioClip = new FsmObject { Value = AudioClip.Create(clip) } };
        fsm.Fsm.States = [new FsmState(fsm.Fsm) { Name = state, Actions = [action] }];
        fsm.SetState(state);
        return source.clip.name;
    }

    private static string Perform(string clip)
    {
        var go = new GameObject("Region");
        var source = go.AddComponent<AudioSource>();
        source.clip = AudioClip.Create(clip);
        var region = go.AddComponent<HeroPerformanceRegion>();
        // amplifyAudioSource is non-public, so it is set through reflection before the region
        // starts performing.
        typeof(HeroPerformanceRegion).GetField("amplifyAudioSource", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(region, source);
        region.SetIsPerforming(true);
        return source.clip.name;
    }

    [Fact]
    public void TheUsersClipsLoadAtStartThenReplaceTheGameClips()
    {
        TestGame.Start(root => Songs("needolin_main2.wav", "needolin_main10.ogg", "needolin_up.mp3", "needolin_down.wav", "needolin_background.ogg"));
        // Patches are applied on the first frame, not during start.
        Assert.Equal(0, Patched());
        Engine.Frame();
        Assert.Equal(3, Patched());

        var source = new GameObject("Needolin").AddComponent<AudioSource>();
        // While the source keeps playing, the chosen main clip stays. After each Stop the choice
        // switches between main10 and main2, and a clip with another name is never replaced.
        Assert.Equal(Custom + "needolin_main10", Sing(source, "hornet_needolin_general_02"));
        Assert.Equal(Custom + "needolin_main10", Sing(source, "hornet_needolin_general_02"));
        source.Stop();
        Assert.Equal(Custom + "needolin_main2", Sing(source, "hornet_needolin_general_02"));
        source.Stop();
        Assert.Equal(Custom + "needolin_main10", Sing(source, "hornet_needolin_general_02"));
        Assert.Equal("hornet_needolin_other", Sing(source, "hornet_needolin_other"));

        // Only the "Needolin FT In" and "Needolin Mem In" states get the up and down clips; the
        // same game clip in "Needolin Start" is kept.
        Assert.Equal(Custom + "needolin_up", Enter("Needolin FT In", "needolin_bell_beast_v2"));
        Assert.Equal(Custom + "needolin_down", Enter("Needolin Mem In", "needolin_alt_melodies_deep"));
        Assert.Equal("needolin_bell_beast_v2", Enter("Needolin Start", "needolin_bell_beast_v2"));
        Assert.Equal(Custom + "needolin_background", Perform("hornet_needolin_musicians_charm_layer"));
        Assert.Equal("hornet_needolin_other", Perform("hornet_needolin_other"));
    }

    [Fact]
    public void WithNoUsableClipThePatchesStillApplyAndTheGameClipsStay()
    {
        // Three setups run in turn: no song folder, only unsupported extensions, and a wav held
        // open with FileShare.None while the plugin starts.
        FileStream locked = null;
        foreach (var prepare in new Action<string>[]
        {
            null,
            root => Songs("needolin_main1.flac", "needolin_up.aac"),
            root =>
            {
                Songs("needolin_main7.wav");
                locked = File.Open(Path.Combine(SongDir, "needolin_main7.wav"), FileMode.Open, FileAccess.Read, FileShare.None);
            },
        })
        {
            TestGame.Start(prepare);
            // The lock is released right after start, so it blocks only the load at start, which
            // fails and is logged.
            locked?.Dispose();
            Engine.Frame();

            // In every case the folder exists afterwards, all three patches apply, and each game
            // clip is left as it was.
            Assert.True(Directory.Exists(SongDir));
            Assert.Equal(3, Patched());
            var source = new GameObject("Needolin").AddComponent<AudioSource>();
            Assert.Equal("hornet_needolin_general_02", Sing(source, "hornet_needolin_general_02"));
            Assert.Equal("needolin_bell_beast_v2", Enter("Needolin FT In", "needolin_bell_beast_v2"));
            Assert.Equal("hornet_needolin_musicians_charm_layer", Perform("hornet_needolin_musicians_charm_layer"));
        }
        Assert.Contains("Failed to load AudioClip needolin_main7.wav", TestGame.Log);
    }
}
