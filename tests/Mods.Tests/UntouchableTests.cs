/*
 * Checks the Untouchable plugin's three damage modes on a bare HeroController and its PlayerData.
 * It also drives the editor window, which sets the mode, the hero's damageMode and the saved file,
 * and can switch its labels to Chinese.
 */
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using GlobalEnums;
using UnityEngine;
using WelriNia;
using Xunit;
using static WelriNia.UntouchablePlugin.DamageMode;

namespace Mods.Tests;

public class UntouchableTests
{
    /// <summary>
    /// Each test starts a fresh game, creates a hero and fetches the plugin's own Mode entry.
    /// </summary>
    private static (HeroController, PlayerData, ConfigEntry<UntouchablePlugin.DamageMode>) Start()
    {
        TestGame.Start();
        var hero = new GameObject("Hero").AddComponent<HeroController>();
        var mode = TestGame.Plugin<UntouchablePlugin>().Config.Bind("General", "Mode", Off);
        return (hero, hero.playerData, mode);
    }

    /// <summary>
    /// A hit from the left with no source object and no damage flags, where only the amount varies.
    /// </summary>
    private static void Hit(HeroController hero, int damage) =>
        hero.TakeDamage(null, CollisionSide.left, damage, HazardType.ENEMY, DamagePropertyFlags.None);

    [Fact]
    public void EachModeTreatsAHitItsOwnWay()
    {
        var (hero, data, mode) = Start();
        data.health = data.maxHealth = 5;
        Hit(hero, 2);
        Assert.Equal(3, data.health);

        mode.Value = Untouchable;
        Hit(hero, 2);
        Assert.Equal(3, data.health);
        // Untouchable keeps health at 3 and holds damageMode at 2, whether it is set directly or
        // through the FSM entry point.
        Assert.False(hero.CanTakeDamage());
        hero.SetDamageMode(0);
        Assert.Equal(2, hero.damageMode);
        hero.SetDamageModeFSM(0);
        Assert.Equal(2, hero.damageMode);

        mode.Value = Invincible;
        hero.SetDamageMode(0);
        Hit(hero, 2);
        // Invincible does not just block the hit: health is expected back at maxHealth 5 from 3.
        Assert.Equal(5, data.health);

        mode.Value = NeverBelowOne;
        (data.health, data.healthBlue) = (3, 2);
        // Blue health 2 absorbs part of the hit of 3, and the remaining 1 takes health from 3 to
        // 2. Later, a hit of 4 leaves 2 after the blue, which would empty health 2, so health
        // stops at 1.
        Hit(hero, 3);
        Assert.Equal((2, 0), (data.health, data.healthBlue));
        data.healthBlue = 2;
        Hit(hero, 4);
        Assert.Equal((1, 0), (data.health, data.healthBlue));
    }

    [Fact]
    public void TheWindowSetsTheModeOnTheHeroAndInTheFile()
    {
        var (hero, _, mode) = Start();
        var file = TestGame.Plugin<UntouchablePlugin>().Config.ConfigFilePath;
        PluginLoader.OpenEditor("Untouchable");
        GUI.Click("ETHEREAL (No Hit)");
        Engine.Frame();
        Assert.Equal((Untouchable, 2), (mode.Value, hero.damageMode));

        // The labels are now Chinese, so the next buttons are found by their Chinese text.
        GUI.Click("中文");
        Engine.Frame();
        Assert.Contains("确定并返回", GUI.Texts);
        GUI.Click("真·无敌 (上帝模式)");
        Engine.Frame();
        Assert.Equal((Invincible, 0), (mode.Value, hero.damageMode));
        Assert.Contains("Mode = Invincible", File.ReadAllText(file));

        GUI.Click("确定并返回");
        Engine.Frame();
        Engine.Frame();
        Assert.Empty(GUI.Texts);
    }
}
