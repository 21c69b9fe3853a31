/*
 * Checks that the customizer mod overwrites texture pixels with PNGs from a pack's Texture2D
 * folder. A texture is replaced only when its name matches a pack file and its size matches the
 * PNG. This holds for textures alive when the title menu loads and for ones later handed to
 * materials, sprite renderers, UI images and sprite atlases.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Xunit;

namespace Mods.Tests;

public class CustomizerTests
{
    /// <summary>
    /// The replacement is 8 by 4, the only size that qualifies.
    /// </summary>
    private static readonly byte[] Replacement = TestGame.Png(8, 4, tag: 7);

    private static Texture2D Texture(string name, int width, int height) => new(width, height) { name = name };

    private static void StartWithPack() => TestGame.Start(root =>
    {
        var folder = Directory.CreateDirectory(Path.Combine(TestGame.PluginPath, "Customizer", "pack", "Texture2D")).FullName;
        File.WriteAllBytes(Path.Combine(folder, "sactx-hud_icons.png"), Replacement);
        // A three-byte file that is not a valid PNG sits beside the good one, and the good one
        // must still apply.
        File.WriteAllBytes(Path.Combine(folder, "broken.png"), [1, 2, 3]);
    });

    [Fact]
    public void APackPngReplacesLiveTexturesOfTheSameNameAndSizeAtTheMenu()
    {
        StartWithPack();
        SceneManager.LoadScene("Menu_Title");
        // This name has '|' where the file has '_' and a hyphenated suffix, yet it still matches;
        // the 16x16 and differently named textures stay untouched.
        var live = Texture("sactx-hud|icons-1a2b3c4d", 8, 4);
        var otherSize = Texture("sactx-hud_icons", 16, 16);
        var otherName = Texture("hud_icons", 8, 4);
        Engine.Run(1f);

        Assert.Equal(Replacement, live.imageData);
        Assert.Null(otherSize.imageData);
        Assert.Null(otherName.imageData);
    }

    [Fact]
    public void TexturesHandedToMaterialsRenderersImagesAndAtlasesAreReplaced()
    {
        StartWithPack();
        SceneManager.LoadScene("Menu_Title");
        Texture("sactx-hud_icons", 8, 4);
        Engine.Run(1f);

        var material = Texture("sactx-hud_icons", 8, 4);
        new Material().mainTexture = material;
        var named = Texture("sactx-hud_icons", 8, 4);
        new Material().SetTexture("_MainTex", named);
        var rendered = Texture("sactx-hud_icons", 8, 4);
        new GameObject("r").AddComponent<SpriteRenderer>().sprite = Sprite.Create(rendered, new Rect(0, 0, 8, 4), Vector2.zero);
        var image = Texture("sactx-hud_icons", 8, 4);
        new GameObject("i").AddComponent<UnityEngine.UI.Image>().sprite = Sprite.Create(image, new Rect(0, 0, 8, 4), Vector2.zero);
        var atlas = Texture("sactx-hud_icons", 8, 4);
        SpriteAtlasManager.Register(new SpriteAtlas(Sprite.Create(atlas, new Rect(0, 0, 8, 4), Vector2.zero)));
        // One pixel wider than the PNG, so it is skipped despite the matching name.
        var tooBig = Texture("sactx-hud_icons", 9, 4);
        new Material().mainTexture = tooBig;

        Assert.All(new[] { material, named, rendered, image, atlas }, t => Assert.Equal(Replacement, t.imageData));
        Assert.Null(tooBig.imageData);
    }
}
