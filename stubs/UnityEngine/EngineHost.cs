// Stand-in for the engine's player loop: object registry, lifecycle, messages, scenes, prefabs and settings (engine replacement; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        const BindingFlags Methods = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static float fixedTime;
        internal static int prefabMode, suspend;
        internal static string pendingLevel;

        public static bool quit;
        public static event Action OnFrame;

        public static IEnumerable<GameObject> LiveObjects { get { return objects.Where(g => !g.destroyed).ToList(); } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject go) && go) return go;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                Debug.LogWarning("Resources.Load: no prefab at " + path);
                return null;
            }
            prefabMode++;
            try { go = build(); }
            finally { prefabMode--; }
            prefabs[path] = go;
            return go;
        }

        internal static void Register(GameObject go) { if (!go.prefab) objects.Add(go); }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Level '" + name + "' is not registered with the host."); return; }
            foreach (GameObject go in LiveObjects)
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            Application.loadedLevelName = name;
            // While the scene builds, Sync returns early, so Awake and OnEnable of its objects
            // wait for the pass after the build; Unity's AddComponent calls Awake on an active
            // object at once.
            suspend++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { suspend--; }
            foreach (GameObject go in LiveObjects) SyncObject(go);
        }

        public static void Frame(float dt)
        {
            Time.frame++;
            Time.time += dt;
            Time.deltaTime = dt;
            try { OnFrame?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            fixedTime += dt;
            // There is no cap on catch-up here: one long dt runs as many FixedUpdate and physics
            // steps as it holds, whereas Unity stops at Time.maximumDeltaTime.
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            RunStarts();
            Each("Update");
            Coroutine.RunAll();
            Each("LateUpdate");
            IMGUI.BeginFrame();
            // OnGUI runs once a frame here, with Event.current set to Repaint or to one queued
            // KeyDown; Unity calls OnGUI several times a frame, including a Layout pass before
            // each event.
            Each("OnGUI");
            IMGUI.EndFrame();
            Input.EndFrame();
            for (int i = 0; i < toDestroy.Count; i++) DestroyNow(toDestroy[i]);
            toDestroy.Clear();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in LiveObjects) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            toDestroy.Clear();
            prefabs.Clear();
            Coroutine.running.Clear();
            Time.time = Time.deltaTime = fixedTime = 0;
            Time.frame = 0;
            pendingLevel = null;
            quit = false;
            Application.loadedLevelName = string.Empty;
            Screen.fullScreen = Screen.lockCursor = false;
            Screen.showCursor = true;
            PlayerPrefs.Unload();
            ResetInput();
            Physics.ResetLayerCollisions();
        }

        public static void SendToAll(string method, object arg)
        {
            foreach (GameObject go in LiveObjects)
                if (go && go.activeInHierarchy) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static string SettingsPath(string file) { return Path.Combine(AppContext.BaseDirectory, "settings", file); }

        // A file named in host.json (relative to the settings folder), unless the environment variable names one.
        public static string SettingsFile(string envVar, string key, string fallback)
        {
            string env = Environment.GetEnvironmentVariable(envVar);
            if (!string.IsNullOrEmpty(env)) return env;
            string file = fallback;
            try
            {
                string host = SettingsPath("host.json");
                if (File.Exists(host) && JsonDocument.Parse(File.ReadAllText(host)).RootElement.TryGetProperty(key, out JsonElement v)) file = v.GetString();
            }
            catch (Exception e) { Debug.LogError("host.json: " + e.Message); }
            return Path.IsPathRooted(file) ? file : SettingsPath(file);
        }

        // Lifecycle: Awake once when first active, then OnEnable/OnDisable as the component's state changes.
        internal static void Sync(Component c)
        {
            if (c.destroyed || c.go.prefab || suspend > 0) return;
            if (!c.awoken)
            {
                if (!c.go.activeInHierarchy) return;
                c.awoken = true;
                Call(c, "Awake");
            }
            bool active = c.go.activeInHierarchy;
            bool should = active && !c.destroyed && (!(c is Behaviour b) || b.enabled);
            if (should && !c.on) { c.on = true; Call(c, "OnEnable"); }
            else if (!should && c.on) { c.on = false; Call(c, "OnDisable"); }
            if (!active && c is MonoBehaviour mb) Coroutine.StopAll(mb);
        }

        static void SyncObject(GameObject go) { foreach (Component c in go.components.ToArray()) Sync(c); }
        internal static void SyncTree(GameObject root) { foreach (GameObject go in GameObject.Tree(root).ToList()) SyncObject(go); }

        static List<Component> Running()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed) foreach (Component c in go.components) if (c.on) list.Add(c);
            return list;
        }

        static void RunStarts()
        {
            foreach (Component c in Running())
                if (!c.started && c.on) { c.started = true; Call(c, "Start"); }
        }

        static void Each(string method)
        {
            foreach (Component c in Running())
                if (c.on && c.started && !c.destroyed) Call(c, method);
        }

        static void Call(Component c, string method)
        {
            MethodInfo m = FindMethod(c.GetType(), method, null);
            if (m != null && m.GetParameters().Length == 0) Invoke(c, m, null);
        }

        internal static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(c, args) is IEnumerator routine && c is MonoBehaviour mb && c.go.activeInHierarchy) Coroutine.Start(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
        }

        // Messages: every MonoBehaviour of the object with a method of that name taking the value or nothing.
        internal static bool Message(GameObject go, string method, object value)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = FindMethod(c.GetType(), method, value);
                if (m == null) continue;
                found = true;
                Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return found;
        }

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            if (!methodCache.TryGetValue((type, name), out MethodInfo[] all))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Methods))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                            list.Add(m);
                methodCache[(type, name)] = all = list.ToArray();
            }
            MethodInfo none = all.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (value == null && none != null) return none;
            foreach (MethodInfo m in all)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
            }
            return none;
        }

        // Destroying: queued by Object.Destroy, done at the end of the frame (or now by a scene load).
        internal static void QueueDestroy(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = GameObject.Tree(go).ToList();
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) if (c.on) { c.on = false; Call(c, "OnDisable"); }
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) if (c.awoken) Call(c, "OnDestroy");
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) Kill(c);
                    objects.Remove(g);
                }
                go.transform.SetParentRaw(null);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c.on) { c.on = false; Call(c, "OnDisable"); }
                if (c.awoken) Call(c, "OnDestroy");
                Kill(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
        }
    }
}
