/*
 * Loads elev_chain.png from the BepInEx plugin folder into a texture and publishes it as the
 * static ChainSprite, with a centered pivot at 64 pixels per unit, then logs its size.
 */
using BepInEx;
using UnityEngine;

namespace PantheonOfPharloom;

public static class SpriteUtil
{
    public static Sprite ChainSprite;

    public static void InitializeSprites()
    {
        Resources.FindObjectsOfTypeAll<Sprite>()
            .ToDistinctDictionary(x => x.name);

        var texturePath = Paths.PluginPath + "/PantheonOfPharloom/elev_chain.png";
        // The 2x2 size is a placeholder; LoadImage resizes the texture to the image's own
        // dimensions.
        var texture     = new Texture2D(2, 2);
        // ReadAllBytes throws if the file is missing, aborting initialization before ChainSprite
        // is set.
        texture.LoadImage(System.IO.File.ReadAllBytes(texturePath));
        // Repeat wrapping lets the chain texture tile along a stretched sprite.
        texture.wrapMode = TextureWrapMode.Repeat;

        ChainSprite = Sprite.CreateSprite(
            texture: texture,
            rect: new Rect(0, 0, texture.width, texture.height),
            pivot: new Vector2(0.5f, 0.5f),
            pixelsPerUnit: 64f,
            extrude: 0,
            meshType: SpriteMeshType.FullRect,
            border: Vector4.zero,
            generateFallbackPhysicsShape: false,
            secondaryTexture: []
        );
        ChainSprite.name = "elev_chain";

        PopLogger.Log(
            $"Created new sprite 'elev_chain' with texture size {texture.width}x{texture.height}"
        );
    }
}
