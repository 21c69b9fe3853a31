/*
 * Extensions that build new textures from an existing one: ShiftHue rewrites every pixel through
 * HSV, and CopyTexture reads pixels back through a temporary float render target.
 */
using UnityEngine;

namespace PantheonOfPharloom;

public static class Texture2DUtil
{
    public static Texture2D ShiftHue(
        this Texture2D source,
        float hueShift,
        float  satBoost = 1f,
        float  valBoost = 1f
    )
    {
        // A null source returns null instead of throwing.
        if (source == null)
        {
            return null;
        }

        var newTexture = new Texture2D(source.width, source.height, source.format, false);
        // GetPixels needs the source texture to be CPU-readable.
        var pixels     = source.GetPixels();

        float h, s, v;
        for (var i = 0; i < pixels.Length; i++)
        {
            var orig = pixels[i];
            Color.RGBToHSV(orig, out h, out s, out v);

            // loop around hue
            h = (h + hueShift) % 1f;
            // C# % keeps the sign, so h 0.1 shifted by -0.3 gives -0.2, and adding 1 yields 0.8.
            if (h < 0)
            {
                h += 1f;
            }

            // Clamping keeps boosted values in 0..1, so a 2x boost on 0.7 becomes 1.
            s = Mathf.Clamp01(s * satBoost);
            v = Mathf.Clamp01(v * valBoost);

            pixels[i]   = Color.HSVToRGB(h, s, v);
            // HSVToRGB returns opaque colors, so the original alpha is copied back.
            pixels[i].a = orig.a;
        }

        newTexture.SetPixels(pixels);
        newTexture.Apply();

        return newTexture;
    }

    public static Texture2D CopyTexture(this Texture2D orig)
    {
        var rt = RenderTexture.GetTemporary(
            orig.width,
            orig.height,
            0,
            RenderTextureFormat.ARGBFloat,
            RenderTextureReadWrite.Linear
        );

        Graphics.Blit(orig, rt);

        // ReadPixels reads from the active render target, so the previous one is saved and
        // restored afterward.
        var previousRT = RenderTexture.active;
        RenderTexture.active = rt;

        var newTex = new Texture2D(orig.width, orig.height);
        newTex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        newTex.Apply();

        RenderTexture.active = previousRT;
        // The temporary target goes back to Unity's pool once its pixels are copied.
        RenderTexture.ReleaseTemporary(rt);

        return newTex;
    }
}
