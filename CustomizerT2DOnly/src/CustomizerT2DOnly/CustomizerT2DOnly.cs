using BepInEx;
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;            // SpriteAtlasManager
using Debug = UnityEngine.Debug;

namespace CustomizerT2DOnly
{
    [BepInPlugin("com.yourname.customizer.t2donly", "CustomizerT2DOnly", "2.0.0")]
    public class CustomizerT2DOnly : BaseUnityPlugin
    {
        // ---------- Config ----------
        const float MENU_DELAY = 0.6f;
        const float GAMEPLAY_DELAY = 0.25f;
        const float WATCH_WINDOW_SECONDS = 6f; // keep scanning Gameplay for this long
        const float WATCH_TICK_SECONDS = 0.5f; // sweep cadence during watch mode

        const float ADAPTIVE_TICK = 0.12f; // background cadence
        const double ADAPTIVE_BUDGET_MS = 1.2; // time budget per tick

        // ---------- Data ----------
        // name -> png bytes + expected dimensions
        Dictionary<string, (byte[] data, int w, int h)> _map;
        HashSet<string> _keys;                       // hot set for quick membership
        readonly HashSet<int> _replacedIds = new HashSet<int>();
        readonly HashSet<int> _notOurTex = new HashSet<int>(); // negative cache (non-matching IDs)
        readonly HashSet<string> _satisfiedKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // FSM/coroutine control
        Coroutine _watchRoutine;
        Coroutine _adaptiveRoutine;

        bool _armedForGameplayOnce; // set true when entering menu; consumed on next gameplay

        // Atlas hooks
        Type _typeSpriteAtlas;
        Type _typeSpriteAtlasManager;
        EventInfo _evAtlasRegistered;
        MethodInfo _miGetSprites_Array;
        Delegate _atlasCallbackDelegate;

        // Adaptive scanning state
        Texture2D[] _scanSnapshot;
        int _scanIndex;

        Harmony _harmony;

        // Instance
        static CustomizerT2DOnly Instance;

        void Awake()
        {
            Instance = this;
        }
        void OnDestroy()
        {
            Instance = null;
        }

        void OnEnable()
        {
            _harmony = new Harmony("com.yourname.customizer.t2donly");
            try
            {
                _harmony.CreateClassProcessor(typeof(H_Material_Setters)).Patch();
                _harmony.CreateClassProcessor(typeof(H_SpriteRenderer_SetSprite)).Patch();
                _harmony.CreateClassProcessor(typeof(H_UI_Image_SetSprite)).Patch();
            }
            catch (Exception e)
            {
                Logger.LogWarning($"[T2D] Harmony setters failed: {e}");
            }

            // Subscribe for atlas creation
            SpriteAtlasManager.atlasRegistered += OnAtlasRegisteredHandler;
            SceneManager.sceneLoaded += OnSceneLoaded;
            // After a disable the background watcher starts again; the first time, Start starts it
            // once the keys are built.
            if (_keys != null && _keys.Count > 0 && _adaptiveRoutine == null)
                _adaptiveRoutine = StartCoroutine(AdaptiveWatcher());
        }
        
        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            // A stopped watch keeps its field non-null, which StartGameplayWatch handles. The
            // watcher's field is cleared so that OnEnable starts it again.
            if (_watchRoutine != null) StopCoroutine(_watchRoutine);
            if (_adaptiveRoutine != null) StopCoroutine(_adaptiveRoutine);
            _adaptiveRoutine = null;
            // Unsubscribe to avoid leaks/dupes on re-enable
            SpriteAtlasManager.atlasRegistered -= OnAtlasRegisteredHandler;
            // Only this plugin's own patches are removed.
            try { _harmony?.UnpatchAll(_harmony.Id); } catch { }
        }

        void Start()
        {
            BuildOverrideMap();
            // Without any keys the background watcher never starts. Atlas and setter hooks still
            // return early or miss on the empty map.
            if (_keys != null && _keys.Count > 0 && _adaptiveRoutine == null)
                _adaptiveRoutine = StartCoroutine(AdaptiveWatcher());

            // If we start already in a menu (rare), apply once now.
            if (IsMenu(SceneManager.GetActiveScene()))
            {
                _armedForGameplayOnce = true;
                Invoke(nameof(ApplyOnMenu), MENU_DELAY);
            }
        }

        // ---------- Scene/FSM ----------
        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (IsMenu(scene))
            {
                // Arm: we want to apply exactly once in the next gameplay scene.
                _armedForGameplayOnce = true;
                Invoke(nameof(ApplyOnMenu), MENU_DELAY);
            }
            else
            {
                // In gameplay — only act if we were just in the menu
                if (!_armedForGameplayOnce)
                    return;

                _armedForGameplayOnce = false; // consume the arm
                Invoke(nameof(StartGameplayWatch), 0.5f);
            }
        }

        static bool IsMenu(Scene s)
        {
            // Matching is a case-insensitive substring test, so any scene name containing "menu"
            // or "title" counts as a menu.
            var name = s.name ?? string.Empty;
            foreach (var pat in MENU_SCENE_PATTERNS)
                if (name.IndexOf(pat, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            return false;
        }

        void ApplyOnMenu()
        {
            // Clearing lets the gameplay watch and the adaptive watcher treat every key as pending
            // again after each return to the menu.
            _satisfiedKeys.Clear();
            ApplyOverridesPass();
        }

        void StartGameplayWatch()
        {
            if (_watchRoutine != null) StopCoroutine(_watchRoutine);
            _watchRoutine = StartCoroutine(WatchRoutine());
        }

        IEnumerator WatchRoutine()
        {
            for (float elapsed = 0f; elapsed < WATCH_WINDOW_SECONDS; elapsed += WATCH_TICK_SECONDS)
            {
                ApplyOverridesPass();

                // Stops early once every key has been swapped at least once. Otherwise it runs 12
                // passes, 6 s / 0.5 s, before giving up.
                if (_satisfiedKeys.Count >= _keys.Count)
                    break; // done checking

                yield return new WaitForSeconds(WATCH_TICK_SECONDS);
            }
            _watchRoutine = null;
        }
        bool LoadImageCompat(Texture2D tex, byte[] data)
        {
            try
            {
                // Covers destroyed Unity objects as well as null. Decode exceptions count as a
                // failed load.
                if (!tex || data == null) return false;
                return UnityEngine.ImageConversion.LoadImage(tex, data);
            }
            catch { return false; }
        }
        static string NormalizeName(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;

            // Object names may contain '|' separators (atlas|name)
            name = name.Replace("|", "_");

            // If it ends with -xxxxxx (hex hash), strip just that.
            // Only trim if we see "sactx-" prefix to avoid false positives.
            if (name.StartsWith("sactx-", StringComparison.OrdinalIgnoreCase))
            {
                var idx = name.LastIndexOf('-');
                // Requires a non-empty text before and after the last dash, so "sactx-" alone is
                // returned as-is.
                if (idx > 0 && idx < name.Length - 1)
                {
                    var tail = name.Substring(idx + 1);
                    // Keep it safe: 6 to 10 hex chars.
                    if (tail.Length >= 6 && tail.Length <= 10)
                    {
                        bool isHex = true;
                        foreach (var c in tail)
                        {
                            if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
                            {
                                isHex = false;
                                break;
                            }
                        }
                        if (isHex)
                            return name.Substring(0, idx);
                    }
                }
            }
            return name;
        }

        // ---------- Build overrides ----------
        void BuildOverrideMap()
        {
            _map = new Dictionary<string, (byte[], int, int)>(StringComparer.OrdinalIgnoreCase);
            _keys = new HashSet<string>();

            try
            {
                var root = Path.Combine(Paths.PluginPath, "Customizer");
                if (!Directory.Exists(root))
                    return;

                foreach (var packDir in Directory.GetDirectories(root))
                {
                    var tdir = Path.Combine(packDir, "Texture2D");
                    if (!Directory.Exists(tdir)) continue;

                    foreach (var f in Directory.EnumerateFiles(tdir, "*.png", SearchOption.TopDirectoryOnly))
                    {
                        var key = NormalizeName(Path.GetFileNameWithoutExtension(f));
                        try
                        {
                            var bytes = File.ReadAllBytes(f);
                            // decode to read dimensions
                            var tmp = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                            // Dimensions come from a full decode, so a 512x256 PNG records w=512,
                            // h=256. TrySwap later accepts only textures of exactly that size.
                            if (LoadImageCompat(tmp, bytes))
                                _map[key] = (bytes, tmp.width, tmp.height);
                            UnityEngine.Object.Destroy(tmp);
                        }
                        catch { /* ignore bad file */ }
                    }
                }
                // Rebuilt with the same case-insensitive comparer as _map, so lookups on
                // normalized texture names ignore case. Empty when no pack yields a decodable PNG,
                // which keeps the adaptive watcher from starting.
                _keys = new HashSet<string>(_map.Keys, StringComparer.OrdinalIgnoreCase);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        // One-shot/fast pass (used in menu and at watch ticks)
        void ApplyOverridesPass()
        {
            if (_map == null || _map.Count == 0) return;
            var texs = Resources.FindObjectsOfTypeAll<Texture2D>(); // includes inactive and asset textures
            for (int i = 0; i < texs.Length; i++)
                TrySwap(texs[i]);
        }

        /// <summary>Returns true iff this specific texture instance was overridden this pass.</summary>
        bool TrySwap(Texture2D tex)
        {
            if (!tex) return false;

            int id = tex.GetInstanceID();
            // Both caches are keyed by instance ID. A texture decided once, hit or miss, is
            // skipped on every later pass until the caches are cleared.
            if (_replacedIds.Contains(id) || _notOurTex.Contains(id))
                return false;

            // Names are normalized the same way as file names, so "sactx-a|b-1f2e3d" matches a
            // pack file "sactx-a_b".
            var key = NormalizeName(tex.name);
            if (!_keys.Contains(key))
            {
                _notOurTex.Add(id);
                return false;
            }
            var (data, w, h) = _map[key];

            // Safety: ensure size match
            if (tex.width != w || tex.height != h)
            {
                _notOurTex.Add(id);
                return false;
            }

            if (LoadImageCompat(tex, data))
            {
                _replacedIds.Add(id);
                // The key counts as satisfied once any one texture of that name is swapped. Other
                // instances with the same name are still handled as they are found.
                _satisfiedKeys.Add(key); // per-call signal for WatchRoutine
                // bound the sets
                if (_replacedIds.Count > 16384 || _notOurTex.Count > 16384)
                {
                    _replacedIds.Clear();
                    _notOurTex.Clear();
                }
                return true;
            }
            // A failed load is cached as a miss, so the same texture is not retried on every
            // sweep.
            _notOurTex.Add(id);
            return false;
        }

        // Watchdog
        IEnumerator AdaptiveWatcher()
        {
            var sw = new Stopwatch();

            while (true)
            {
                // Work is done only while some key is unsatisfied. _satisfiedKeys uses the same
                // comparer as _keys, so the counts compare directly.
                if (_keys != null && _satisfiedKeys.Count < _keys.Count)
                {
                    // refresh snapshot if needed
                    if (_scanSnapshot == null || _scanIndex >= _scanSnapshot.Length)
                    {
                        // The snapshot is taken only after the previous one is fully walked.
                        // Textures created in between wait for the next full cycle.
                        _scanSnapshot = Resources.FindObjectsOfTypeAll<Texture2D>();
                        _scanIndex = 0;
                    }

                    sw.Restart();
                    // At most about 1.2 ms of swapping per tick, every 0.12 s. A large snapshot is
                    // spread over many frames instead of stalling one.
                    while (_scanIndex < _scanSnapshot.Length && sw.Elapsed.TotalMilliseconds < ADAPTIVE_BUDGET_MS)
                    {
                        var t = _scanSnapshot[_scanIndex++];
                        // Entries can be destroyed after the snapshot was taken, so each is
                        // checked again before use.
                        if (t) TrySwap(t);
                    }
                    sw.Stop();
                }
                else
                {
                    // no work to do; clear snapshot to force a fresh scan when pending again
                    _scanSnapshot = null;
                    _scanIndex = 0;
                }

                yield return new WaitForSeconds(ADAPTIVE_TICK);
            }
            // ReSharper disable once IteratorNeverReturns
        }

        #region Type based hooks

        void OnAtlasRegisteredHandler(SpriteAtlas atlasObj)
        {
            try
            {
                // This reads atlasObj.name before the null check below. The surrounding catch
                // swallows any exception from it.
                Logger.LogInfo("atlasObj " + atlasObj.name);
                if (!atlasObj || _map == null || _map.Count == 0) return;
                const int WANT = 1024;
                // At most 1024 sprites are examined per atlas, so textures only used by later
                // sprites are left to the other hooks and sweeps.
                var requested = Math.Min(WANT, atlasObj.spriteCount);

                var buf = new Sprite[requested];
                // NOTE: Unity fills the array with cloned sprites and returns the count
                int filled = atlasObj.GetSprites(buf);
                if (filled <= 0) return;

                for (int i = 0; i < filled && i < buf.Length; i++)
                {
                    var s = buf[i];
                    if (!s) continue;
                    var tex = s.texture;
                    if (!tex) continue;
                    TrySwap(tex);
                }
            }
            catch
            {
            }
        }

        /// <summary>Harmony: cheap targeted hooks to catch instance changes directly.</summary>
        // ReSharper disable once InconsistentNaming
        [HarmonyPatch(typeof(Material), nameof(Material.mainTexture), MethodType.Setter)]
        internal static class H_Material_Setters
        {
            static void Postfix(Material __instance, Texture value)
            {
                // Only Texture2D values can be swapped. Other texture types such as render
                // textures fall through.
                var tex = value as Texture2D;
                if (tex != null)
                    Instance?.TrySwap(tex);
            }

            [HarmonyPatch(typeof(Material), nameof(Material.SetTexture), new Type[] { typeof(string), typeof(Texture) })]
            [HarmonyPatch(MethodType.Normal)]
            [HarmonyPostfix]
            static void SetTexture_Postfix(Material __instance, string name, Texture value)
            {
                var tex = value as Texture2D;
                if (tex != null)
                    Instance?.TrySwap(tex);
            }
        }

        // ReSharper disable once InconsistentNaming
        internal static class H_SpriteRenderer_SetSprite
        {
            [HarmonyPatch(typeof(SpriteRenderer), nameof(SpriteRenderer.sprite), MethodType.Setter)]
            static void Postfix(SpriteRenderer __instance, Sprite value)
            {
                var tex = value ? value.texture : null;
                if (tex) Instance?.TrySwap(tex);
            }
        }

        // ReSharper disable once InconsistentNaming
        internal static class H_UI_Image_SetSprite
        {
            [HarmonyPatch(typeof(UnityEngine.UI.Image), nameof(UnityEngine.UI.Image.sprite), MethodType.Setter)]
            public static void Postfix(UnityEngine.UI.Image __instance, Sprite value)
            {
                if (value)
                {
                    var tex = value.texture;
                    if (tex) Instance?.TrySwap(tex);
                }
            }
        }

        #endregion Type based hooks

        readonly static string[] MENU_SCENE_PATTERNS = { "menu", "mainmenu", "title" };
    }
}
