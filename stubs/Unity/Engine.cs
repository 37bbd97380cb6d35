// Stand-in for the Unity engine's core (UnityEngine): not Unity, only the members that src/ calls and
// the few the start needs, behaving as Unity does where the scripts rely on it (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        internal static bool IsNull(Object o) => o is null || o.destroyed;

        /// <summary>
        /// The copy joins no scene, and nothing on it wakes until it is given a parent; Unity puts
        /// an instantiated object into the active scene and calls Awake on it at once.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
        internal Object CopyRaw() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneState home;

        /// <summary>
        /// A new object joins the scene whose builder is running, or no scene at all outside one,
        /// and then never becomes live; in Unity it goes into the active scene.
        /// </summary>
        public GameObject(string name) : this(name, Engine.building) { }

        internal GameObject(string name, SceneState scene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            home = scene;
            scene?.roots.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal SceneState Scene => transform.root.gameObject.home;
        internal bool Live => !destroyed && activeInHierarchy && Scene is { loaded: true };

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            T found = activeInHierarchy ? GetComponent<T>() : default;
            foreach (Transform child in transform.children)
            {
                if (found != null) break;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            Engine.Refresh(this);
            return c;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Refresh(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }
        public Transform root => parent is null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// worldPositionStays is ignored, and this stub keeps no positions at all; Unity keeps the
        /// world position when the argument is true.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays) => Engine.Reparent(this, p);
        public int GetSiblingIndex() => parent is null ? 0 : parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parent is null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Clamp(index, 0, parent.children.Count), this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>
    /// A component the frame loop calls while its object is live.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool awoken, started, isLive;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal virtual void Message(string method) { }
        internal virtual void OnFrame() => Message("Update");

        internal void ResetEngineState()
        {
            awoken = started = isLive = false;
            coroutines = new List<Coroutine>();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs the routine at once up to its first yield, then after each frame's Update.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine run = new Coroutine(routine);
            coroutines.Add(run);
            run.Step();
            return run;
        }

        internal override void Message(string method)
        {
            Type type = GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[(type, method)] = m;
            }
            Engine.Safely(() => m?.Invoke(this, null));
        }
    }

    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        long resumeFrame;
        double resumeTime;

        internal Coroutine(IEnumerator routine) => stack.Push(routine);

        internal bool Due => !done && Engine.frame >= resumeFrame && Engine.time >= resumeTime;

        internal void Step()
        {
            bool ran = false;
            Engine.Safely(() =>
            {
                Run();
                ran = true;
            });
            if (!ran) Stop();
        }

        void Run()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    stack.Push(inner);
                    continue;
                }
                resumeFrame = Engine.frame + 1;
                resumeTime = top.Current is WaitForSeconds w ? Engine.time + w.seconds : 0;
                return;
            }
            done = true;
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Made with new only, so no Awake or OnEnable runs; Unity's CreateInstance calls both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    /// <summary>
    /// This Canvas draws nothing and has no members; Unity's Canvas renders its UI children.
    /// </summary>
    public class Canvas : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets isPlaying, even with no clip, and it stays true until Stop. In Unity it
        /// stays false without a clip and turns false when the clip ends; nothing is heard here.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Quit only raises a flag for the frame loop's host; Unity ends the player.
        /// </summary>
        public static void Quit() => Engine.quitting = true;
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output; Unity writes them to its log and console.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), release = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode key in release) KeyUp(key);
            release.Clear();
        }

        internal static void KeyDown(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        internal static void KeyUp(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        /// <summary>
        /// Down this frame, up the next.
        /// </summary>
        internal static void Press(KeyCode key)
        {
            KeyDown(key);
            release.Add(key);
        }

        internal static void Clear()
        {
            held.Clear();
            BeginFrame();
        }
    }

    /// <summary>
    /// Writes and reads an object's public fields, as Unity's JsonUtility does.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields brings in public fields only, so a private field marked SerializeField,
        /// which Unity's JsonUtility writes, is left out here.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (info.Properties[i].AttributeProvider is not FieldInfo) info.Properties.RemoveAt(i);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    internal sealed class SceneState
    {
        internal string name;
        internal int buildIndex;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    /// <summary>
    /// The frame loop: scenes, object lifecycles, coroutines and deferred destruction.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        internal static readonly List<SceneState> scenes = new List<SceneState>();
        internal static SceneState active, building, kept = new SceneState { name = "DontDestroyOnLoad", loaded = true };
        static readonly List<SceneState> toLoad = new List<SceneState>(), toUnload = new List<SceneState>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Behaviour> live = new List<Behaviour>();
        internal static long frame;
        internal static double time;
        internal static bool quitting;

        public static bool Quitting => quitting;

        /// <summary>
        /// Destroys every object and forgets the scenes, so a new program can start in this process.
        /// </summary>
        public static void Reset()
        {
            foreach (SceneState s in scenes.Append(kept).ToList())
            {
                foreach (GameObject root in s.roots.ToList()) DestroyNow(root);
            }
            buildList.Clear();
            scenes.Clear();
            kept.roots.Clear();
            toLoad.Clear();
            toUnload.Clear();
            toDestroy.Clear();
            live.Clear();
            active = building = null;
            quitting = false;
            Input.Clear();
            SimpleFileBrowser.FileBrowser.Answer(null);
        }

        public static void AddScene(string name, Action build) => buildList.Add((name, build));

        /// <summary>
        /// Loads a build scene at once as the active scene.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            SceneState s = Queue(buildIndex);
            toLoad.Remove(s);
            Load(s);
            active = s;
        }

        internal static SceneState Queue(int buildIndex)
        {
            SceneState s = new SceneState { name = buildList[buildIndex].name, buildIndex = buildIndex };
            scenes.Add(s);
            toLoad.Add(s);
            return s;
        }

        static void Load(SceneState s)
        {
            building = s;
            Safely(buildList[s.buildIndex].build);
            building = null;
            s.loaded = true;
            foreach (GameObject root in s.roots.ToList()) Refresh(root);
        }

        internal static bool Unload(SceneState s)
        {
            if (!s.loaded || toUnload.Contains(s) || scenes.Count(x => x.loaded && !toUnload.Contains(x)) < 2) return false;
            toUnload.Add(s);
            return true;
        }

        /// <summary>
        /// One frame: scene loads, Start, the host's command (as the event system's Update would),
        /// Update, coroutines, then destruction.
        /// </summary>
        public static void Frame(float deltaTime, Action command = null)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Input.BeginFrame();
            foreach (SceneState s in toLoad.ToList())
            {
                toLoad.Remove(s);
                Load(s);
            }
            foreach (Behaviour b in live.ToList())
            {
                if (b.isLive && !b.started && !toDestroy.Contains(b.gameObject))
                {
                    b.started = true;
                    b.Message("Start");
                }
            }
            if (command != null) Safely(command);
            foreach (Behaviour b in live.ToList())
            {
                if (b.isLive && (b.started || b is not MonoBehaviour) && !toDestroy.Contains(b.gameObject)) b.OnFrame();
            }
            foreach (Behaviour b in live.ToList())
            {
                foreach (Coroutine c in b.coroutines.ToList())
                {
                    if (b.isLive && c.Due) c.Step();
                }
                b.coroutines.RemoveAll(c => c.done);
            }
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (Object o in toDestroy.ToList())
            {
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c && !c.destroyed)
                {
                    Disable(c, true);
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            toDestroy.Clear();
            foreach (SceneState s in toUnload.ToList())
            {
                foreach (GameObject root in s.roots.ToList()) DestroyNow(root);
                s.loaded = false;
                scenes.Remove(s);
                if (active == s) active = scenes.FirstOrDefault(x => x.loaded);
            }
            toUnload.Clear();
        }

        internal static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(3)));
            }
        }

        /// <summary>
        /// Brings each behaviour under the object in step with whether it is live now: Awake and
        /// OnEnable when it becomes live, OnDisable and its coroutines stopped when it stops.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is not Behaviour b || b.destroyed) continue;
                bool now = go.Live;
                if (now && !b.isLive)
                {
                    b.isLive = true;
                    live.Add(b);
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        b.Message("Awake");
                    }
                    if (b.isLive) b.Message("OnEnable");
                }
                else if (!now && b.isLive) Disable(b, false);
            }
            foreach (Transform child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        static void Disable(Component c, bool destroying)
        {
            if (c is not Behaviour b) return;
            if (b.isLive)
            {
                b.isLive = false;
                live.Remove(b);
                b.Message("OnDisable");
                foreach (Coroutine run in b.coroutines) run.Stop();
                b.coroutines.Clear();
            }
            if (destroying && b.awoken) b.Message("OnDestroy");
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components) Disable(c, true);
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            Detach(go.transform);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        static void Detach(Transform t)
        {
            if (t.parent is null) t.gameObject.home?.roots.Remove(t.gameObject);
            else t.parent.children.Remove(t);
            t.parent = null;
            t.gameObject.home = null;
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            SceneState scene = t.gameObject.Scene;
            Detach(t);
            if (parent is null)
            {
                t.gameObject.home = scene;
                scene?.roots.Add(t.gameObject);
            }
            else
            {
                t.parent = parent;
                parent.children.Add(t);
            }
            Refresh(t.gameObject);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject root = (target as GameObject ?? (target as Component)?.gameObject)?.transform.root.gameObject;
            if (root is null) return;
            root.home?.roots.Remove(root);
            root.home = kept;
            kept.roots.Add(root);
        }

        /// <summary>
        /// Copies the object's whole hierarchy with its components and their field values; references
        /// into the copied hierarchy point at the copies, and each copy gets its own events and lists.
        /// The copy belongs to no scene until it is given a parent.
        /// </summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>()) MapFields(c, map);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, null) { activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => c is not Transform))
            {
                Component k = (Component)c.CopyRaw();
                (k as Behaviour)?.ResetEngineState();
                go.Attach(k);
                map[c] = k;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject kid = CopyTree(child.gameObject, map);
                kid.transform.parent = go.transform;
                go.transform.children.Add(kid.transform);
            }
            return go;
        }

        static void MapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Events.UnityEventBase e) f.SetValue(c, e.Copy());
                    else if (value is IList list && value.GetType().IsGenericType)
                    {
                        IList copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list) copy.Add(item is Object io && map.TryGetValue(io, out Object m) ? m : item);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }
}
