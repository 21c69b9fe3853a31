// Stand-in for the mod menu that the plug-ins call: the editor registry (PluginLoader) and the
// floating window of buttons. Nothing is drawn; a run opens an editor or presses a button by name.
using System;
using System.Collections.Generic;
using System.Linq;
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
