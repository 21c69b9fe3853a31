// Stand-in for the Unity engine's value types (vectors, colours, maths) used by the mods.
using System;
using System.Globalization;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new Vector2(0f, 0f);
    public static Vector2 down => new Vector2(0f, -1f);

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3(float x, float y)
    {
        this.x = x;
        this.y = y;
        z = 0f;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);

    public static Vector3 right => new Vector3(1f, 0f, 0f);

    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 one => new Vector3(1f, 1f, 1f);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 d = target - current;
        float distance = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        if (distance <= maxDistanceDelta || distance == 0f) return target;
        float k = maxDistanceDelta / distance;
        return new Vector3(current.x + d.x * k, current.y + d.y * k, current.z + d.z * k);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

    // Approximate equality, as in Unity: the squared length of the difference is below 1e-10.
    public static bool operator ==(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        float dz = a.z - b.z;
        return dx * dx + dy * dy + dz * dz < 9.99999944E-11f;
    }

    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Vector4
{
    public float x;
    public float y;
    public float z;
    public float w;

    public Vector4(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Vector4 zero => new Vector4(0f, 0f, 0f, 0f);
}

public struct Quaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    // Angles in degrees; Unity applies z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z)
    {
        const float halfDeg2Rad = MathF.PI / 360f;
        float sx = MathF.Sin(x * halfDeg2Rad), cx = MathF.Cos(x * halfDeg2Rad);
        float sy = MathF.Sin(y * halfDeg2Rad), cy = MathF.Cos(y * halfDeg2Rad);
        float sz = MathF.Sin(z * halfDeg2Rad), cz = MathF.Cos(z * halfDeg2Rad);
        return new Quaternion(
            sx * cy * cz + cx * sy * sz,
            cx * sy * cz - sx * cy * sz,
            cx * cy * sz - sx * sy * cz,
            cx * cy * cz + sx * sy * sz);
    }
}

public struct Matrix4x4
{
    // Element mRC is row R, column C, as in Unity.
    public float m00, m10, m20, m30;
    public float m01, m11, m21, m31;
    public float m02, m12, m22, m32;
    public float m03, m13, m23, m33;

    public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
    {
        float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
        float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
        float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
        float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
        Matrix4x4 m;
        m.m00 = (1f - (yy + zz)) * s.x;
        m.m10 = (xy + wz) * s.x;
        m.m20 = (xz - wy) * s.x;
        m.m30 = 0f;
        m.m01 = (xy - wz) * s.y;
        m.m11 = (1f - (xx + zz)) * s.y;
        m.m21 = (yz + wx) * s.y;
        m.m31 = 0f;
        m.m02 = (xz + wy) * s.z;
        m.m12 = (yz - wx) * s.z;
        m.m22 = (1f - (xx + yy)) * s.z;
        m.m32 = 0f;
        m.m03 = pos.x;
        m.m13 = pos.y;
        m.m23 = pos.z;
        m.m33 = 1f;
        return m;
    }
}

public struct Rect
{
    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1f)
    {
    }

    public static Color white => new Color(1f, 1f, 1f, 1f);
    public static Color black => new Color(0f, 0f, 0f, 1f);
    public static Color red => new Color(1f, 0f, 0f, 1f);

    // t is clamped to 0..1.
    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
    {
        if (rgb.b > rgb.g && rgb.b > rgb.r)
        {
            RGBToHSVHelper(4f, rgb.b, rgb.r, rgb.g, out H, out S, out V);
        }
        else if (rgb.g > rgb.r)
        {
            RGBToHSVHelper(2f, rgb.g, rgb.b, rgb.r, out H, out S, out V);
        }
        else
        {
            RGBToHSVHelper(0f, rgb.r, rgb.g, rgb.b, out H, out S, out V);
        }
    }

    private static void RGBToHSVHelper(float offset, float dominant, float one, float two, out float H, out float S, out float V)
    {
        V = dominant;
        if (V == 0f)
        {
            S = 0f;
            H = 0f;
            return;
        }
        float range = V - Math.Min(one, two);
        if (range != 0f)
        {
            S = range / V;
            H = offset + (one - two) / range;
        }
        else
        {
            S = 0f;
            H = offset + (one - two);
        }
        H /= 6f;
        if (H < 0f)
        {
            H += 1f;
        }
    }

    // Alpha is 1; values are not clamped (Unity's hdr = true default).
    public static Color HSVToRGB(float H, float S, float V)
    {
        if (S == 0f)
        {
            return new Color(V, V, V, 1f);
        }
        if (V == 0f)
        {
            return new Color(0f, 0f, 0f, 1f);
        }
        float h = H * 6f;
        int sector = (int)MathF.Floor(h);
        float f = h - sector;
        float p = V * (1f - S);
        float q = V * (1f - S * f);
        float t = V * (1f - S * (1f - f));
        switch (sector)
        {
            case -1: return new Color(V, p, q, 1f);
            case 0: return new Color(V, t, p, 1f);
            case 1: return new Color(q, V, p, 1f);
            case 2: return new Color(p, V, t, 1f);
            case 3: return new Color(p, q, V, 1f);
            case 4: return new Color(t, p, V, 1f);
            case 5: return new Color(V, p, q, 1f);
            case 6: return new Color(V, t, p, 1f);
            default: return new Color(0f, 0f, 0f, 1f);
        }
    }

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public static class ColorUtility
{
    // Accepts "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or one of Unity's colour names. On failure
    // color is left as default (0, 0, 0, 0).
    public static bool TryParseHtmlString(string htmlString, out Color color)
    {
        color = default;
        if (string.IsNullOrEmpty(htmlString))
        {
            return false;
        }
        string hex;
        if (htmlString[0] == '#')
        {
            hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = new char[hex.Length * 2];
                for (int i = 0; i < hex.Length; i++)
                {
                    expanded[i * 2] = hex[i];
                    expanded[i * 2 + 1] = hex[i];
                }
                hex = new string(expanded);
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return false;
            }
            foreach (char c in hex)
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }
        }
        else
        {
            hex = NamedColour(htmlString.ToLowerInvariant());
            if (hex == null)
            {
                return false;
            }
        }
        float Byte(int index) => Convert.ToByte(hex.Substring(index * 2, 2), 16) / 255f;
        color = new Color(Byte(0), Byte(1), Byte(2), hex.Length == 8 ? Byte(3) : 1f);
        return true;
    }

    private static string NamedColour(string name) => name switch
    {
        "red" => "FF0000",
        "cyan" => "00FFFF",
        "blue" => "0000FF",
        "darkblue" => "0000A0",
        "lightblue" => "ADD8E6",
        "purple" => "800080",
        "yellow" => "FFFF00",
        "lime" => "00FF00",
        "fuchsia" => "FF00FF",
        "white" => "FFFFFF",
        "silver" => "C0C0C0",
        "grey" => "808080",
        "black" => "000000",
        "orange" => "FFA500",
        "brown" => "A52A2A",
        "maroon" => "800000",
        "green" => "008000",
        "olive" => "808000",
        "navy" => "000080",
        "teal" => "008080",
        "aqua" => "00FFFF",
        "magenta" => "FF00FF",
        _ => null
    };

    // Each component becomes round(clamp01(c) * 255), printed as two uppercase hex digits.
    public static string ToHtmlStringRGBA(Color color) =>
        ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2") + ToByte(color.a).ToString("X2");

    private static byte ToByte(float c) => (byte)MathF.Round(Mathf.Clamp01(c) * 255f);
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);

    public static int Min(int a, int b) => a < b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;

    public static float Clamp(float value, float min, float max)
    {
        if (value < min)
        {
            value = min;
        }
        else if (value > max)
        {
            value = max;
        }
        return value;
    }

    public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

    public static int CeilToInt(float f) => (int)Math.Ceiling(f);

    public static bool Approximately(float a, float b) =>
        Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
}

public enum KeyCode
{
    None = 0,
    Return = 13,
    Escape = 27,
    C = 99,
    Z = 122,
    UpArrow = 273,
    DownArrow = 274,
    RightArrow = 275,
    LeftArrow = 276,
    F8 = 289,
    F9 = 290,
    F10 = 291,
    JoystickButton8 = 338,
    JoystickButton9 = 339
}

/// <summary>Nothing is animated here, so a curve keeps no keys.</summary>
public class AnimationCurve
{
    /// <summary>
    /// Unity's Linear returns a curve with keys at the given start and end points; here every
    /// argument is ignored.
    /// </summary>
    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new();
}
