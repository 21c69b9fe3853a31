/*
 * Checks the flea companion. Once a hero exists, a "flea_Companion" object settles FollowDistance
 * behind it and flips when the hero turns. The same object survives a scene load, and it
 * disappears when ShowFlea is switched off.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Mods.Tests;

public class FleaCompanionTests
{
    private static HeroController NewHero(float x)
    {
        var hero = new GameObject("Hero").AddComponent<HeroController>();
        hero.transform.position = new Vector3(x, 0f, 0f);
        hero.cState.facingRight = true;
        return hero;
    }

    [Fact]
    public void TheFleaKeepsBehindTheHeroThroughTurnsAndScenes()
    {
        TestGame.Start();
        Engine.Run(0.5f);
        Assert.Null(GameObject.Find("flea_Companion"));
        var hero = NewHero(10f);
        Engine.Run(1f);
        var flea = GameObject.Find("flea_Companion");
        // Facing right at x = 10 with the default distance 1.5 gives 10 - 1.5 = 8.5; after the
        // turn the flea sits at 10 + 1.5 = 11.5.
        Assert.Equal(8.5f, flea.transform.position.x, 3);
        Assert.True(flea.GetComponent<SpriteRenderer>().sprite);

        hero.cState.facingRight = false;
        Engine.Run(1f);
        Assert.Equal(11.5f, flea.transform.position.x, 3);
        Assert.True(flea.GetComponent<SpriteRenderer>().flipX);

        // The hero is kept across the load, so the same flea follows it to (20, 4) and lands 1.5
        // to its right.
        Object.DontDestroyOnLoad(hero);
        SceneManager.LoadScene("Belltown");
        Engine.Frame();
        hero.transform.position = new Vector3(20f, 4f, 0f);
        Engine.Run(2f);
        Assert.Same(flea, GameObject.Find("flea_Companion"));
        Assert.Equal(new Vector3(21.5f, 4f, 0f), flea.transform.position);

        var cfg = File.ReadAllText(Path.Combine(TestGame.ConfigPath, "FleaCompanion.cfg"));
        Assert.Contains("ShowFlea = true", cfg);
        Assert.Contains("FollowDistance = 1.5", cfg);
        Assert.Contains("FollowSpeed = 10", cfg);
    }

    [Fact]
    public void AChangedDistanceIsUsedAndTheSettingOffHidesTheFlea()
    {
        TestGame.Start(root => File.WriteAllText(Path.Combine(TestGame.ConfigPath, "FleaCompanion.cfg"), "[General]\nFollowDistance = 3\n"));
        NewHero(10f);
        Engine.Run(1f);
        // Distance 3 behind a right-facing hero at 10 gives 7.
        Assert.Equal(7f, GameObject.Find("flea_Companion").transform.position.x, 3);

        // Bind returns the existing entry, so this changes the live setting and the flea is gone
        // after one frame.
        TestGame.Plugin<FleaCompanion.Plugin>().Config.Bind("General", "ShowFlea", true).Value = false;
        Engine.Frame();
        Assert.Null(GameObject.Find("flea_Companion"));
    }
}
