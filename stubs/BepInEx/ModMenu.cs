// Stand-in for the mod menu that the plug-ins call: the editor registry (PluginLoader) and the
// floating window of buttons. Nothing is drawn; a run opens an editor or presses a button by name.
// Also its helpers: UILog, Utility.IsChinese and Hook (patches handed on to Harmony).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace BepInEx
{
    public static class PluginLoader
    {
        private static readonly Dictionary<string, Action<bool>> Editors = new();

        public static IEnumerable<string> EditorNames => Editors.Keys;

        public static void RegisterEditor(string name, Action<bool> setVisible) => Editors[name] = setVisible;

        public static void OpenEditor(string name) => Editors[name](true);

        public static void CloseEditor(string name) => Editors[name](false);
    }
}

public class CircularButtonItem
{
    public CircularButtonItem(Sprite icon, string text, Color color, Action action)
    {
        Icon = icon;
        Text = text;
        Color = color;
        Action = action;
    }

    public Sprite Icon { get; }

    public string Text { get; }

    public Color Color { get; }

    public Action Action { get; }
}

public class CircularFloatingWindow : MonoBehaviour
{
    private readonly List<CircularButtonItem> _buttons = new();

    public IReadOnlyList<CircularButtonItem> Buttons => _buttons;

    public void RegisterButton(CircularButtonItem item) => _buttons.Add(item);

    /// <summary>The player's click on the button with that text.</summary>
    public void Press(string text) => _buttons.First(b => b.Text == text).Action();
}

public static class UILog
{
    private static readonly ManualLogSource Source = new("UILog");

    public static void Log(string message) => Source.LogInfo(message);
}

public static class Utility
{
    public static bool IsChinese => CultureInfo.CurrentUICulture.Name.StartsWith("zh");
}

/// <summary>Hands patches on to Harmony under its own id. The prefix and postfix get the instance first and the
/// call's arguments after it (as many as they take); a target returning an IEnumerator gets its postfix run
/// when that coroutine ends.</summary>
public static class Hook
{
    private static readonly Harmony Harmony = new("ModMenu.Hook");

    private static readonly Dictionary<MethodBase, (MethodInfo prefix, MethodInfo postfix)> Hooks = new();

    public static void Patch(MethodInfo target, MethodInfo prefix, MethodInfo postfix)
    {
        Hooks[target] = (prefix, postfix);
        Harmony.Patch(target,
            prefix == null ? null : new HarmonyMethod(typeof(Hook), nameof(Prefix)),
            postfix == null ? null : new HarmonyMethod(typeof(Hook), nameof(Postfix)));
    }

    private static void Prefix(MethodBase __originalMethod, object __instance, object[] __args) =>
        Call(Hooks[__originalMethod].prefix, __instance, __args);

    private static void Postfix(MethodBase __originalMethod, object __instance, object[] __args, ref object __result)
    {
        var postfix = Hooks[__originalMethod].postfix;
        if (__result is IEnumerator routine)
            __result = RunThen(routine, () => Call(postfix, __instance, __args));
        else
            Call(postfix, __instance, __args);
    }

    private static IEnumerator RunThen(IEnumerator routine, Action then)
    {
        while (routine.MoveNext())
            yield return routine.Current;
        then();
    }

    private static void Call(MethodInfo hook, object instance, object[] args) =>
        hook.Invoke(null, args.Prepend(instance).Take(hook.GetParameters().Length).ToArray());
}
