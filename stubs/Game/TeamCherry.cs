// Stand-in for the game's TeamCherry libraries: localisation (sheets of texts by key) and the
// nested fade groups of the UI.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace TeamCherry.Localization
{
    public static class Language
    {
        /// <summary>The texts of the current language: sheet title, then key.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> Sheets = new();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Get(string key, string sheetTitle) =>
            Has(key, sheetTitle) ? Sheets[sheetTitle][key] : "";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Has(string key, string sheetTitle) =>
            sheetTitle != null && key != null && Sheets.TryGetValue(sheetTitle, out var sheet) && sheet.ContainsKey(key);
    }

    public struct LocalisedString
    {
        public LocalisedString(string sheet, string key)
        {
            Sheet = sheet;
            Key = key;
        }

        public string Sheet;
        public string Key;

        public static implicit operator string(LocalisedString text) => Language.Get(text.Key, text.Sheet);
    }
}

namespace TeamCherry.NestedFadeGroup
{
    public class NestedFadeGroupBase : MonoBehaviour
    {
        public float AlphaSelf { get; set; } = 1f;

        /// <summary>Nothing is drawn, so the fade lands on its alpha at once.</summary>
        public void FadeTo(float alpha, float time, AnimationCurve curve) => AlphaSelf = alpha;
    }
}
