using PantheonOfPharloom;
using TeamCherry.Localization;
using UnityEngine;
using Xunit;

namespace Mods.Tests;

public class PantheonOfPharloomTests
{
    [Fact]
    public void LoadsWithItsPatchesApplied()
    {
        TestGame.Start();
        var manager = new GameObject("_GameManager").AddComponent<GameManager>();
        bool? saved = null;
        manager.SaveGame(0, ok => saved = ok);

        Assert.DoesNotContain("[Error", TestGame.Log);
        Assert.True(saved);
        Assert.Equal(0, manager.savesWritten);
        Assert.Equal("Boss Rush", Language.Get("Hacky", "Boss Rush"));
        Assert.True(Language.Has("Hacky", "Boss Rush"));
        Assert.Equal("Moss Mother", BossLists.PharloomEncounters(false)[0].Name);
    }
}
