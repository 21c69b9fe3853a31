// Stand-in for Unity's Input, Screen and immediate-mode GUI (GUI/GUILayout). Nothing is drawn:
// the player's part is played by Press (a key), Click (a button by its text), SetToggle (a toggle
// by its text) and SetSlider (a slider by its place in its window), each taking effect in the
// next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> Pressed = new();
        private static readonly HashSet<KeyCode> Down = new();
        private static readonly HashSet<KeyCode> Up = new();

        /// <summary>The key goes down in the next frame and up in the frame after.</summary>
        public static void Press(params KeyCode[] keys) => Pressed.UnionWith(keys);

        internal static void Reset()
        {
            Pressed.Clear();
            Down.Clear();
            Up.Clear();
        }

        internal static void NextFrame()
        {
            Up.Clear();
            Up.UnionWith(Down);
            Down.Clear();
            Down.UnionWith(Pressed);
            Pressed.Clear();
        }

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        /// <summary>
        /// GetKey is true only in the frame the key goes down, as GetKeyDown is, unlike Unity,
        /// where GetKey stays true for every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1920 by 1080 in this stub, while Unity reports the real
        /// size of the screen or window.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;
    }

    public class GUIStyle
    {
    }

    public class GUISkin
    {
        public GUIStyle box { get; } = new();

        public GUIStyle button { get; } = new();

        public GUIStyle label { get; } = new();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        private static readonly HashSet<string> Clicks = new();
        private static readonly Dictionary<string, bool> Toggles = new();
        private static readonly Dictionary<int, float> Sliders = new();
        private static List<string> _texts = new();
        internal static int sliderPlace;

        public delegate void WindowFunction(int id);

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static GUISkin skin { get; } = new();

        /// <summary>The texts of the windows, labels, buttons and toggles drawn in the last frame.</summary>
        public static IReadOnlyList<string> Texts { get; private set; } = new List<string>();

        public static void Click(string text) => Clicks.Add(text);

        public static void SetToggle(string text, bool value) => Toggles[text] = value;

        public static void SetSlider(int place, float value) => Sliders[place] = value;

        /// <summary>
        /// DragWindow does nothing here, where Unity makes the window draggable.
        /// </summary>
        public static void DragWindow()
        {
        }

        internal static void Reset()
        {
            Clicks.Clear();
            Toggles.Clear();
            Sliders.Clear();
            Texts = _texts = new List<string>();
        }

        internal static void EndFrame()
        {
            Clicks.Clear();
            Toggles.Clear();
            Sliders.Clear();
            Texts = _texts;
            _texts = new List<string>();
        }

        internal static void Draw(string text) => _texts.Add(text);

        internal static bool Button(string text)
        {
            Draw(text);
            return Clicks.Remove(text);
        }

        internal static bool Toggle(bool value, string text)
        {
            Draw(text);
            return Toggles.Remove(text, out var set) ? set : value;
        }

        internal static float Slider(float value) => Sliders.Remove(sliderPlace++, out var set) ? set : value;
    }

    public static class GUILayout
    {
        /// <summary>
        /// The window runs its function at once and returns screenRect unchanged, while Unity's
        /// GUILayout.Window returns the rectangle as laid out.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            GUI.Draw(text);
            GUI.sliderPlace = 0;
            func(id);
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Draw(text);

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw(text);

        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(text);

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(text);

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Toggle(value, text);

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) =>
            Mathf.Clamp(GUI.Slider(value), Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));

        /// <summary>
        /// Space, BeginHorizontal and EndHorizontal have empty bodies, so no layout happens.
        /// </summary>
        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        /// <summary>
        /// These options ignore their argument and carry no value.
        /// </summary>
        public static GUILayoutOption Height(float height) => new();

        public static GUILayoutOption MinWidth(float width) => new();

        public static GUILayoutOption ExpandWidth(bool expand) => new();
    }
}
