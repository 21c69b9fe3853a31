/*
 * Loads Belltown and checks that a "ChristmasTree" object appears only after a delay, at a fixed
 * position, with a sprite sized from its PNG. A missing PNG instead logs an error and spawns
 * nothing.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Mods.Tests;

public class ChristmasTreeTests
{
    [Fact]
    public void BelltownGetsTheTreeFromThePngAfterADelay()
    {
        TestGame.Start();
        SceneManager.LoadScene("Belltown");
        Engine.Run(0.1f);
        Assert.Null(GameObject.Find("ChristmasTree"));
        // The tree is absent at 0.1 s but present by 0.25 s.
        Engine.Run(0.15f);

        var tree = GameObject.Find("ChristmasTree");
        Assert.Equal(new Vector3(68.91f, 11.8075f, 1.527f), tree.transform.position);
        var sprite = tree.GetComponent<SpriteRenderer>().sprite;
        Assert.Equal(new Rect(0, 0, 4, 6), sprite.rect);
    }

    [Fact]
    public void AMissingPngLogsAnErrorAndMakesNoTree()
    {
        TestGame.Start(root => File.Delete(Path.Combine(TestGame.PluginPath, "ChristmasTreeMod", "ChristmasTree.png")));
        SceneManager.LoadScene("Belltown");
        Engine.Run(0.5f);

        Assert.Null(GameObject.Find("ChristmasTree"));
        Assert.Contains("Failed to spawn tree in Belltown", TestGame.Log);
    }
}
