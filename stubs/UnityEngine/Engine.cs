// Stand-in for the Unity engine's player loop, coroutines, time, scenes, Resources and Debug.
// Engine is the loop the Host drives: Frame() runs one frame of every active behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Object> objects = new();
        internal static readonly List<Invocation> invokes = new();
        private static readonly List<Coroutine> Coroutines = new();
        private static readonly List<Object> DestroyQueue = new();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new();
        private static bool _inFrame;
        private static (string name, AsyncOperation operation)? _pendingScene;

        internal sealed record Invocation(MonoBehaviour owner, string method, float due, float repeat)
        {
            public float due { get; set; } = due;
        }

        /// <summary>Destroys every object and starts over with an empty scene, as a new game start.</summary>
        public static void Reset()
        {
            foreach (var o in objects.ToList())
                if (o is GameObject go && go.transform.parent == null && !go.destroyed)
                    Destroy(go, true);
            objects.Clear();
            invokes.Clear();
            Coroutines.Clear();
            DestroyQueue.Clear();
            _pendingScene = null;
            SceneData.Reset();
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            SceneManager.ClearListeners();
            U2D.SpriteAtlasManager.ClearListeners();
        }

        /// <summary>Runs one frame of dt seconds: Start, Update, Invoke, coroutines, LateUpdate, OnGUI.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            _inFrame = true;
            try
            {
                // No FixedUpdate, physics or animation step runs in this frame, unlike Unity's
                // player loop, so fixedDeltaTime is never used.
                Time.Advance(dt);
                Input.NextFrame();
                foreach (var b in ActiveBehaviours().Where(b => !b.started))
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
                Send("Update");
                RunInvokes();
                RunCoroutines(false);
                Send("LateUpdate");
                // OnGUI runs once per frame here, while Unity calls it at least twice a frame,
                // once for the layout event and once for repaint.
                Send("OnGUI");
                GUI.EndFrame();
                RunCoroutines(true);
            }
            finally
            {
                _inFrame = false;
            }
            foreach (var o in DestroyQueue.ToList()) Destroy(o, true);
            DestroyQueue.Clear();
            if (_pendingScene is var (scene, operation))
            {
                _pendingScene = null;
                LoadSceneNow(scene);
                operation?.Complete();
            }
        }

        /// <summary>Runs frames until seconds of game time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (var end = Time.time + seconds - dt / 2; Time.time < end;)
                Frame(dt);
        }

        /// <summary>A message to every started behaviour still active when its turn comes.</summary>
        private static void Send(string message)
        {
            foreach (var b in ActiveBehaviours().Where(b => b.started))
                if (b.isActiveAndEnabled) SendMessage(b, message);
        }

        internal static List<Behaviour> ActiveBehaviours() =>
            objects.OfType<Behaviour>().Where(b => b.awoken && b.isActiveAndEnabled).ToList();

        internal static IEnumerable<GameObject> RootObjects() =>
            SceneData.Loaded.SelectMany(s => s.roots.ToList()).Where(g => !g.destroyed);

        internal static IEnumerable<Object> SceneObjects(bool includeInactive)
        {
            foreach (var root in RootObjects())
            foreach (var go in Hierarchy(root))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                yield return go;
                foreach (var c in go.components.ToList())
                    if (!c.destroyed) yield return c;
            }
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
            foreach (var g in Hierarchy(child.gameObject))
                yield return g;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            return Methods[(type, name)] = found;
        }

        /// <summary>Calls a message by name; an exception is logged and the loop goes on.</summary>
        internal static void SendMessage(Object target, string message)
        {
            var method = FindMethod(target.GetType(), message);
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendMessage(GameObject go, string message)
        {
            foreach (var c in go.components.ToList())
                SendMessage(c, message);
        }

        internal static void Awaken(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                SendMessage(b, "OnEnable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (var b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (b.gameObject != go && !b.gameObject.activeSelf) continue;
                if (active)
                    Awaken(b);
                else if (b.awoken && b.enabled)
                {
                    SendMessage(b, "OnDisable");
                    if (b is MonoBehaviour mb) StopCoroutine(mb, c => true);
                }
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj is null || obj.destroyed) return;
            // Outside a frame the object is destroyed at once, while Unity always delays Destroy
            // until after the current update loop.
            if (!immediate && _inFrame)
            {
                DestroyQueue.Add(obj);
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                    Destroy(child.gameObject, true);
                foreach (var c in go.components.ToList())
                    Destroy(c, true);
                go.transform.parent?.children.Remove(go.transform);
                go.MoveToScene(null);
            }
            else if (obj is Component component && obj is not Transform)
            {
                if (component is Behaviour b && b.awoken)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy) SendMessage(b, "OnDisable");
                    SendMessage(b, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
            }
            if (obj is MonoBehaviour mb) StopCoroutine(mb, c => true);
            obj.destroyed = true;
            objects.Remove(obj);
            invokes.RemoveAll(i => i.owner == obj);
        }

        /// <summary>Like Unity: the copy's fields hold copies of arrays, lists and the game's own data objects,
        /// and references to objects of the copied hierarchy point at their copies.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is Component component)
            {
                var go = (GameObject)Clone(component.gameObject, parent);
                return go.GetComponent(original.GetType());
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is not GameObject source)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var clone = CloneHierarchy(source, parent, map);
            foreach (var (from, to) in map.ToList())
                if (from is Component and not Transform)
                    CopyFields(from, to, map);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in map.Reverse())
                if (from is GameObject go && go.activeSelf)
                    ((GameObject)to).SetActive(true);
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name);
            clone.SetActive(false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.layer = source.layer;
            clone.tag = source.tag;
            if (parent != null) clone.transform.SetParent(parent, false);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            clone.transform.localRotation = source.transform.localRotation;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToList())
                CloneHierarchy(child.gameObject, clone.transform, map);
            return clone;
        }

        /// <summary>
        /// Copies every writable instance field, private and non-serialized ones included, while
        /// Unity's Instantiate copies only serialized fields and leaves the rest at their initial
        /// values.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && f.Name != "awoken" && f.Name != "started")
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value != null && map.TryGetValue(value, out var mapped)) return mapped;
            switch (value)
            {
                case Object:
                    return value;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (var i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
                case not null when value.GetType().IsClass && value is not Delegate && !value.GetType().Assembly.GetName().Name.StartsWith("System")
                                   && value.GetType().Assembly != typeof(object).Assembly:
                    var data = RuntimeHelpers.GetUninitializedObject(value.GetType());
                    map[value] = data;
                    for (var t = value.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(data, CopyValue(f.GetValue(value), map));
                    return data;
                default:
                    return value;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in Coroutines.Where(c => c.owner == owner && which(c)).ToList())
                c.done = true;
        }

        /// <summary>Resumes the routine; its yielded value decides when it runs next, no earlier than the next
        /// frame's update part but for WaitForEndOfFrame.</summary>
        private static void Step(Coroutine c)
        {
            if (c.done) return;
            c.wait = null;
            c.atEndOfFrame = false;
            c.frame = Time.frameCount;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                Coroutines.Remove(c);
                return;
            }
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    var due = Time.time + w.seconds;
                    c.wait = () => Time.time >= due;
                    break;
                case WaitForSecondsRealtime w:
                    var realDue = Time.unscaledTime + w.waitTime;
                    c.wait = () => Time.unscaledTime >= realDue;
                    break;
                case CustomYieldInstruction custom:
                    c.wait = () => !custom.keepWaiting;
                    break;
                case WaitForEndOfFrame:
                    c.atEndOfFrame = true;
                    break;
                case Coroutine nested:
                    c.wait = () => nested.done;
                    break;
                case AsyncOperation operation:
                    c.wait = () => operation.isDone;
                    break;
                case IEnumerator inner:
                    var child = StartCoroutine(c.owner, inner);
                    c.wait = () => child.done;
                    break;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.done || c.atEndOfFrame != endOfFrame || !c.owner || !c.owner.gameObject.activeInHierarchy) continue;
                if (!endOfFrame && c.frame == Time.frameCount) continue;
                if (c.wait == null || c.wait()) Step(c);
            }
        }

        private static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                if (i.repeat < 0) invokes.Remove(i);
                else i.due += Math.Max(i.repeat, 1e-4f);
                if (!i.owner) continue;
                var method = FindMethod(i.owner.GetType(), i.method);
                if (method == null)
                    Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.method} couldn't be called.");
                else
                    SendMessage(i.owner, i.method);
            }
        }

        internal static void LoadScene(string sceneName, AsyncOperation operation = null)
        {
            if (_inFrame)
                _pendingScene = (sceneName, operation);
            else
            {
                LoadSceneNow(sceneName);
                operation?.Complete();
            }
        }

        private static void LoadSceneNow(string sceneName)
        {
            var old = SceneData.Active;
            var scene = new SceneData(sceneName);
            SceneData.Active = scene;
            SceneData.Loaded.Add(scene);
            foreach (var go in old.roots.ToList())
                Destroy(go, true);
            SceneData.Loaded.Remove(old);
            // Only sceneLoaded is raised, while Unity also raises sceneUnloaded for the old scene
            // and activeSceneChanged on a single load.
            SceneManager.RaiseLoaded(new Scene(scene), LoadSceneMode.Single);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal Func<bool> wait;
        internal bool atEndOfFrame;
        internal bool done;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _end;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            _end = Time.unscaledTime + time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting => Time.unscaledTime < _end;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }

        /// <summary>
        /// Progress jumps from 0 to 1, and allowSceneActivation is never read, while Unity reports
        /// intermediate progress and holds a load at 0.9 while activation is off.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Counts the summed frame times, not wall-clock time as in Unity, so it never moves
        /// between frames.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static double timeAsDouble => time;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive ones and assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.objects.OfType<T>().Where(o => !o.destroyed).ToArray();
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[Info   :   Unity Log] {message}");

        public static void LogWarning(object message) => Console.WriteLine($"[Warning:   Unity Log] {message}");

        public static void LogError(object message) => Console.WriteLine($"[Error  :   Unity Log] {message}");

        public static void LogException(Exception exception) => LogError(exception);
    }

    /// <summary>The engine's log handler type; the plug-ins only declare fields of it.</summary>
    public class Logger
    {
    }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal static readonly SceneData DontDestroy = new("DontDestroyOnLoad");
        internal static SceneData Active;
        internal static readonly List<SceneData> Loaded = new();
        private static int _nextHandle;
        internal readonly List<GameObject> roots = new();
        internal readonly string name;
        internal readonly int handle = ++_nextHandle;

        internal SceneData(string name)
        {
            this.name = name;
        }

        static SceneData()
        {
            Reset();
        }

        internal static void Reset()
        {
            DontDestroy.roots.Clear();
            Loaded.Clear();
            Active = new SceneData("");
            Loaded.Add(Active);
            Loaded.Add(DontDestroy);
        }
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;

        public bool isLoaded => data != null && SceneData.Loaded.Contains(data);

        /// <summary>
        /// Always -1 here, while Unity gives the scene's build settings index and -1 only for
        /// scenes not in the build.
        /// </summary>
        public int buildIndex => -1;

        public int handle => data?.handle ?? 0;

        public bool IsValid() => data != null;

        public GameObject[] GetRootGameObjects() => data?.roots.Where(g => !g.destroyed).ToArray() ?? [];

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;

        public static bool operator !=(Scene a, Scene b) => a.data != b.data;

        public override bool Equals(object obj) => obj is Scene s && s.data == data;

        public override int GetHashCode() => handle;
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => SceneData.Loaded.Count - 1;

        public static Scene GetActiveScene() => new(SceneData.Active);

        public static Scene GetSceneAt(int index) => new(SceneData.Loaded.Where(s => s != SceneData.DontDestroy).ElementAt(index));

        /// <summary>Like Unity, the load happens at the end of the current frame when called inside one.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.LoadScene(sceneName, operation);
            return operation;
        }

        internal static void ClearListeners() => sceneLoaded = null;

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            foreach (var handler in sceneLoaded?.GetInvocationList() ?? [])
            {
                try
                {
                    ((Action<Scene, LoadSceneMode>)handler)(scene, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
