/*
 * Tests the afterimage mod by building a hero with a sprite, a rigidbody and a HeroController,
 * then stepping Engine time. An AfterimageController is attached to that hero and copies its
 * sprite into pooled, numbered objects whose color fades over their lifetime. The tests read the
 * pool, the spawn windows and the config file back.
 */
using System.IO;
using System.Linq;
using AfterimageMod;
using UnityEngine;
using Xunit;

namespace Mods.Tests;

public class AfterimageTests
{
    private static HeroController Hero(bool onGround, float velocityX, bool facingRight)
    {
        var go = new GameObject("Hero", typeof(tk2dSprite), typeof(Rigidbody2D), typeof(HeroController));
        var hero = go.GetComponent<HeroController>();
        hero.cState.onGround = onGround;
        hero.cState.facingRight = facingRight;
        hero.Body.linearVelocityX = velocityX;
        return hero;
    }

    /// <summary>
    /// FindObjectsOfTypeAll also returns inactive objects, so recycled copies are counted, and
    /// sorting by name keeps the order stable.
    /// </summary>
    private static Afterimage[] Pool() =>
        Resources.FindObjectsOfTypeAll<Afterimage>().OrderBy(a => a.name).ToArray();

    [Fact]
    public void AMovingHeroLeavesPooledCopiesThatFadeFromBeginToEndColor()
    {
        TestGame.Start();
        var hero = Hero(onGround: false, velocityX: 0, facingRight: false);
        hero.GetComponent<tk2dSprite>().SetSprite(new tk2dSpriteCollectionData(), 42);
        Engine.Frame(0.05f);
        Assert.NotNull(hero.GetComponent<AfterimageController>());

        // The first copy appears one frame after the controller. It carries sprite id 42 and the
        // begin color #FFFFFF99, whose alpha 0x99 is 0.6.
        Engine.Frame(0.05f);
        var first = Pool().Single();
        Assert.Equal("Afterimage 000", first.name);
        Assert.Equal(42, first.GetComponent<tk2dSprite>().spriteId);
        Assert.Equal(new Color(1f, 1f, 1f, 0.6f), first.GetComponent<tk2dSprite>().color);
        // 0.15 s is half the 0.3 ttl, so the color sits midway to #8080FF0D: red (1 + 0.502) / 2 =
        // 0.751 and alpha (0.6 + 0.051) / 2 = 0.325.
        Engine.Run(0.15f, 0.05f);
        var halfway = first.GetComponent<tk2dSprite>().color;
        Assert.Equal(0.751, halfway.r, 3);
        Assert.Equal(0.325, halfway.a, 3);

        // One spawn per 0.05 s with a 0.3 s ttl keeps about 6 copies alive, so the pool settles at
        // 6 to 8 consecutively numbered objects.
        Engine.Run(2f, 0.05f);
        var pool = Pool();
        Assert.Equal(Enumerable.Range(0, pool.Length).Select(i => $"Afterimage {i:000}"), pool.Select(a => a.name));
        Assert.InRange(pool.Length, 6, 8);
    }

    [Fact]
    public void AHeroStandingStillSpawnsOnlyInTheWindowAfterATurn()
    {
        TestGame.Start();
        Hero(onGround: true, velocityX: 0, facingRight: true);
        Engine.Run(0.6f, 0.05f);
        Assert.NotEmpty(Pool());

        // After the spawn window, every pooled copy ends up inactive.
        Engine.Run(1f, 0.05f);
        Assert.All(Pool(), a => Assert.False(a.gameObject.activeSelf));
    }

    [Fact]
    public void TheConfigFileHoldsTheDefaultsAndAnEditedIntervalIsUsed()
    {
        TestGame.Start();
        var cfg = File.ReadAllText(Path.Combine(TestGame.ConfigPath, "AfterimageMod.cfg"));
        foreach (var line in new[] { "interval = 0.05", "ttl = 0.3", "beginColor = #FFFFFF99", "endColor = #8080FF0D", "timeWindowOnWalking = 0.55", "timeWindowOnTurning = 0.7" })
            Assert.Contains(line, cfg);

        // With interval 0.5 and ttl 0.1, each copy expires before the next one spawns, so a single
        // pooled object is reused.
        TestGame.Start(root => File.WriteAllText(Path.Combine(TestGame.ConfigPath, "AfterimageMod.cfg"), "[Afterimage]\ninterval = 0.5\nttl = 0.1\n"));
        Hero(onGround: false, velocityX: 0, facingRight: false);
        Engine.Run(1.5f, 0.05f);
        Assert.Single(Pool());
    }
}
