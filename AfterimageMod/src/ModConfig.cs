/*
 * Binds six settings under the "Afterimage" section of a BepInEx config file and exposes them to
 * the mod. The four float settings stay as live ConfigEntry objects, so their Value is read
 * whenever it is used. The two colour settings are stored as hex strings and converted to Color
 * fields by ParseColor in the constructor. If a string cannot be parsed, ParseColor writes a
 * warning through Plugin.GlobalLogger, so that logger must be usable at that point.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace AfterimageMod;

public class ModConfig
{
    /// <summary>
    /// Stored as "#RRGGBBAA" strings, so the default written to the file round-trips through
    /// TryParseHtmlString.
    /// </summary>
    public static readonly Color DefaultBeginColor = new Color(1f, 1f, 1f, .6f);

    /// <summary>
    /// Serves both as the default written to the file and as the fallback when the stored endColor
    /// string cannot be parsed.
    /// </summary>
    public static readonly Color DefaultEndColor = new Color(0.5f, 0.5f, 1f, 0.05f);

    /// <summary>
    /// No range is enforced here, so zero or negative values from the file pass through unchanged.
    /// </summary>
    public readonly ConfigEntry<float> Interval;

    public readonly ConfigEntry<float> Ttl;

    public readonly ConfigEntry<float> TimeWindowOnWalking;

    public readonly ConfigEntry<float> TimeWindowOnTurning;

    private readonly ConfigEntry<string> _beginColor;

    private readonly ConfigEntry<string> _endColor;

    /// <summary>
    /// A public mutable field that the constructor fills from _beginColor.
    /// </summary>
    public Color BeginColor;

    public Color EndColor;

    public ModConfig(ConfigFile configFile)
    {
        // Bind returns the value already saved in the file for this key; the default given here is
        // used only when the key is absent.
        Interval = configFile.Bind(
            "Afterimage",
            "interval",
            0.05f,
            "Afterimage 生成间隔\nAfterimage spawn interval");

        Ttl = configFile.Bind(
            "Afterimage",
            "ttl",
            0.3f,
            "Afterimage 生命周期\nAfterimage life time");

        // For DefaultBeginColor (1, 1, 1, 0.6), alpha 0.6 × 255 = 153 = 0x99, so the default
        // string is "#FFFFFF99".
        _beginColor = configFile.Bind(
            "Afterimage",
            "beginColor",
            "#" + ColorUtility.ToHtmlStringRGBA(DefaultBeginColor),
            "Afterimage 初始颜色\nAfterimage initial color in hex format. Default value is transparent white.");

        _endColor = configFile.Bind(
            "Afterimage",
            "endColor",
            "#" + ColorUtility.ToHtmlStringRGBA(DefaultEndColor),
            "Afterimage 结束颜色\nAfterimage end color in hex format. Default value is slightly visible bluish violet.");

        TimeWindowOnWalking = configFile.Bind(
            "Afterimage",
            "timeWindowOnWalking",
            0.55f,
            "行走时生成Afterimage的时间窗口\nTime window to spawn afterimage when Hornet is walking on ground from idle state");

        TimeWindowOnTurning = configFile.Bind(
            "Afterimage",
            "timeWindowOnTurning",
            0.7f,
            "转身时生成Afterimage的时间窗口\nTime window to spawn afterimage when Hornet is turning on ground");

        // Colours are parsed once at construction; later edits to the string entries are not
        // picked up here.
        BeginColor = ParseColor(_beginColor, DefaultBeginColor);
        EndColor = ParseColor(_endColor, DefaultEndColor);
    }

    /// <summary>
    /// A colour that fails to parse is logged and the default is used.
    /// </summary>
    private static Color ParseColor(ConfigEntry<string> entry, Color fallback)
    {
        // Any malformed string makes TryParseHtmlString return false, which leads to the warning
        // and the fallback.
        if (ColorUtility.TryParseHtmlString(entry.Value, out var color))
            return color;
        // Definition.Key names the setting in the warning, e.g. "beginColor".
        Plugin.GlobalLogger.LogWarning($"{entry.Definition.Key} '{entry.Value}' is not a colour, the default is used");
        return fallback;
    }
}
