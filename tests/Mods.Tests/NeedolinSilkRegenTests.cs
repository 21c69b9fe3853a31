/*
 * Checks the Needolin silk regen mod, which turns the silk cost of Needolin chunks into a gain and
 * adds extra silk when enemies are sung at. A TakeSilkV2 action in named FSM states drives the
 * Needolin, and an EnemySingControl in a "Sing" state drives singing. Config values are changed
 * live between steps and PlayerData silk is read back. The last test works the settings window.
 */
using System.IO;
using System.Linq;
using BepInEx;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using static NeedolinSilkRegen.NeedolinSilkRegenPlugin;

namespace Mods.Tests;

public class NeedolinSilkRegenTests
{
    private static PlayerData Start(string config = "")
    {
        TestGame.Start(root => File.WriteAllText(Path.Combine(TestGame.ConfigPath, "Silksong.NeedolinSilkRegen.cfg"), "[Global]\n" + config));
        GlobalSettings.Gameplay.MusicianCharmTool.IsEquipped = false;
        // Creates the clip the regen sound player is later seen playing.
        AudioClip.Create("hornet_bind_ready");
        var data = new GameObject("Hero").AddComponent<HeroController>().playerData;
        (data.silk, data.silkMax) = (5, 9);
        return data;
    }

    private static Fsm Fsm(int amount, SilkSpool.SilkTakeSource source, params string[] states)
    {
        var fsm = new Fsm();
        var take = new TakeSilkV2 { Amount = amount, TakeSource = new FsmEnum { Value = source } };
        fsm.States = states.Select(n => new FsmState(fsm) { Name = n, Actions = [take] }).ToArray();
        return fsm;
    }

    /// <summary>
    /// The three states share one TakeSilkV2 action that costs 1 with source NEEDOLIN.
    /// </summary>
    private static Fsm Needolin() => Fsm(1, SilkSpool.SilkTakeSource.NEEDOLIN, "Play Needolin", "Next Chunk?", "Next Chunk? 2");

    private static void Sing(int layer)
    {
        var fsm = new GameObject("Enemy") { layer = layer }.AddComponent<PlayMakerFSM>().Fsm;
        var sing = new EnemySingControl();
        fsm.States = [new FsmState(fsm) { Name = "Sing", Actions = [sing] }];
        fsm.SetState("Sing");
        sing.PlaySing();
    }

    private static AudioSource Player => GameObject.Find("Silksong.NeedolinSilkRegen.AudioPlayer")?.GetComponent<AudioSource>();

    [Fact]
    public void SingingTheNeedolinGivesSilkFromTheConfigWithTheSound()
    {
        var data = Start("SilkRegen = 2");
        // With SilkRegen 2, silk rises from 5 to 7 and the chunk's cost of 1 is not charged.
        Needolin().SetState("Next Chunk?");
        Assert.Equal(7, data.silk);
        Assert.True(Player.isPlaying);
        Assert.Equal("hornet_bind_ready", Player.clip.name);
    }

    [Fact]
    public void NeedolinRegenIsCappedAndOnlyForTheNeedolinChunks()
    {
        var data = Start("SilkRegen = 3\nPlayRegenSound = false");
        var needolin = Needolin();
        data.silk = 8;
        // Trace: 8 + 3 is capped at silkMax 9. With limit 6 and max 20, 5 + 3 stops at 6, and 7 is
        // already above the limit so it stays. IgnoreRegenMax lifts the cap, giving 7 + 3 = 10. A
        // regen of -4 from 2 stops at 0.
        needolin.SetState("Next Chunk? 2");
        Assert.Equal(9, data.silk);
        SilkRegenLimit.Value = 6;
        (data.silk, data.silkMax) = (5, 20);
        needolin.SetState("Next Chunk?");
        Assert.Equal(6, data.silk);
        data.silk = 7;
        needolin.SetState("Next Chunk?");
        Assert.Equal(7, data.silk);
        IgnoreRegenMax.Value = true;
        needolin.SetState("Next Chunk?");
        Assert.Equal(10, data.silk);
        SilkRegen.Value = -4;
        data.silk = 2;
        needolin.SetState("Next Chunk?");
        Assert.Equal(0, data.silk);
        Assert.Null(Player);

        SilkRegen.Value = 3;
        // Requiring spider strings without the musician charm tool withholds regen, so the cost of
        // 1 applies (5 to 4); equipping it gives 4 + 3 = 7.
        RequireSpiderStrings.Value = true;
        data.silk = 5;
        needolin.SetState("Next Chunk?");
        Assert.Equal(4, data.silk);
        GlobalSettings.Gameplay.MusicianCharmTool.IsEquipped = true;
        needolin.SetState("Next Chunk?");
        Assert.Equal(7, data.silk);

        // A "Sing" state, an FSM without "Play Needolin" and a Normal source are not Needolin
        // chunks, so each charges 1 and silk falls from 7 to 4.
        Fsm(1, SilkSpool.SilkTakeSource.NEEDOLIN, "Play Needolin", "Sing").SetState("Sing");
        Fsm(1, SilkSpool.SilkTakeSource.NEEDOLIN, "Next Chunk?").SetState("Next Chunk?");
        Fsm(1, SilkSpool.SilkTakeSource.Normal, "Play Needolin", "Next Chunk?").SetState("Next Chunk?");
        Assert.Equal(4, data.silk);
    }

    [Fact]
    public void SingingAtEnemiesGivesTheExtraSilk()
    {
        var data = Start("SilkRegenExtra = 3");
        // Layer 0 gains nothing and plays no sound, while layer 11 gains the extra 3 with the
        // sound.
        Sing(0);
        Assert.Equal(5, data.silk);
        Assert.Null(Player);
        Sing(11);
        Assert.Equal(8, data.silk);
        Assert.True(Player.isPlaying);
        SilkRegenLimit.Value = 6;
        data.silk = 4;
        Sing(11);
        Assert.Equal(6, data.silk);
        IgnoreRegenMax.Value = true;
        Sing(11);
        Assert.Equal(9, data.silk);

        // An extra of -2 lowers 9 to 7 with no sound, and requiring spider strings without the
        // tool blocks the change.
        SilkRegenExtra.Value = -2;
        IgnoreRegenMax.Value = false;
        Player.Stop();
        Sing(11);
        Assert.Equal(7, data.silk);
        Assert.False(Player.isPlaying);
        RequireSpiderStrings.Value = true;
        Sing(11);
        Assert.Equal(7, data.silk);
    }

    [Fact]
    public void TheWindowChangesTheSettingsInTheFile()
    {
        Start();
        var file = Path.Combine(TestGame.ConfigPath, "Silksong.NeedolinSilkRegen.cfg");
        PluginLoader.OpenEditor("NeedolinSilkRegen");
        // The window opens with non-English labels, which the ENGLISH button switches.
        Engine.Frame();
        Assert.Contains("播放回复音效", GUI.Texts);
        GUI.Click("ENGLISH");
        Engine.Frame();
        Assert.Contains("Play Regen Sound", GUI.Texts);

        GUI.SetToggle("Play Regen Sound", false);
        GUI.SetToggle("Require Spider Strings Tool", true);
        GUI.SetToggle("Ignore Max Silk Limit", true);
        // The first slider is stored as an integer, so 4.7 becomes 4, and the file holds every
        // change before Save and Close is clicked.
        GUI.SetSlider(0, 4.7f);
        GUI.SetSlider(1, 2);
        GUI.SetSlider(2, 50);
        Engine.Frame();
        Assert.Equal((false, true, true), (PlayRegenSound.Value, RequireSpiderStrings.Value, IgnoreRegenMax.Value));
        Assert.Equal((4, 2, 50), (SilkRegen.Value, SilkRegenExtra.Value, SilkRegenLimit.Value));
        var saved = File.ReadAllText(file);
        foreach (var line in new[] { "PlayRegenSound = false", "RequireSpiderStrings = true", "IgnoreRegenMax = true", "SilkRegen = 4", "SilkRegenExtra = 2", "SilkRegenLimit = 50" })
            Assert.Contains(line, saved);

        GUI.Click("Save and Close");
        Engine.Frame();
        Engine.Frame();
        Assert.Empty(GUI.Texts);
    }
}
