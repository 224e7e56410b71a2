// Stand-in for the Unity engine's player loop (what Unity does around the scripts): Engine drives frames,
// quits, clicks and resets for the host and the tests; Time, Screen, Application, Debug and Resources
// (UnityEngine.Time ... UnityEngine.Resources) are the plain values and files behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_pending = new List<Object>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        internal static int s_frame;

        public static event Action FrameTick;
        public static event Action Quitting;
        public static event Action Resetting;

        public static IEnumerable<GameObject> Roots { get { return s_roots.ToArray(); } }
        public static string ResourcesPath { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("DRAGONEGG_SAVE_DIR") ?? Path.Combine(Path.GetTempPath(), "dragonegg-save");

        // One frame: Start, Update, coroutines, LateUpdate, FrameTick, then the Destroy()s of the frame.
        public static void Update(float dt)
        {
            s_frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.realtimeSinceStartup += dt;
            s_behaviours.RemoveAll(b => b.m_destroyed);
            MonoBehaviour[] list = s_behaviours.ToArray();
            foreach (MonoBehaviour b in list)
                if (b.m_on && !b.m_started) { b.m_started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in list)
                if (b.m_on && b.m_started) Call(b, "Update");
            foreach (MonoBehaviour b in list)
                foreach (Coroutine c in b.m_routines.ToArray())
                    if (c.Ready) c.Step();
            foreach (MonoBehaviour b in list)
                if (b.m_on && b.m_started) Call(b, "LateUpdate");
            FrameTick?.Invoke();
            Object[] pending = s_pending.ToArray();
            s_pending.Clear();
            foreach (Object o in pending) DestroyNow(o);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (b.m_on) Call(b, "OnApplicationQuit");
            Quitting?.Invoke();
        }

        // A tap on go: its Button's onClick and every IPointerClickHandler on it. As Unity's event system does,
        // an exception thrown by a handler is written to the log and the frame goes on.
        public static void Click(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return;
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled) Logged(button.onClick.Invoke);
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
                if (!(h is Behaviour be && (!be.enabled || be.m_destroyed))) Logged(() => h.OnPointerClick(new PointerEventData()));
        }

        static void Logged(Action handler)
        {
            try { handler(); }
            catch (Exception e) { Debug.LogError(e); }
        }

        // Destroys everything and starts time again (tests, between runs).
        public static void Reset()
        {
            foreach (GameObject go in s_roots.ToArray()) DestroyNow(go);
            s_pending.Clear();
            s_behaviours.Clear();
            s_frame = 0;
            Time.deltaTime = Time.time = Time.realtimeSinceStartup = 0f;
            Resetting?.Invoke();
        }

        internal static void Added(MonoBehaviour mb)
        {
            s_behaviours.Add(mb);
            RefreshOne(mb);
        }

        // After a change of activity: Awake on first activation, OnEnable/OnDisable as the state turns;
        // coroutines stop when the object goes inactive.
        internal static void Refresh(Transform t)
        {
            foreach (Component c in t.gameObject.m_components.ToArray())
                if (c is MonoBehaviour mb) RefreshOne(mb);
            foreach (Transform child in t.m_children.ToArray()) Refresh(child);
        }

        internal static void RefreshOne(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
            bool on = !mb.m_destroyed && mb.gameObject.activeInHierarchy && mb.enabled;
            if (on != mb.m_on) { mb.m_on = on; Call(mb, on ? "OnEnable" : "OnDisable"); }
            if (!mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null)) s_pending.Add(obj);
        }

        // OnDisable then OnDestroy for every behaviour in the tree (the tree still whole), then all are gone.
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                Transform t = go.transform;
                if (t.m_parent != null) t.m_parent.m_children.Remove(t); else s_roots.Remove(go);
                List<GameObject> tree = new List<GameObject>();
                Flatten(t, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_components.ToArray()) Disable(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_components.ToArray()) Kill(c);
                foreach (GameObject g in tree) g.m_destroyed = true;
            }
            else if (obj is Component c && c.m_go != null)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform of '" + c.name + "'"); return; }
                Disable(c);
                Kill(c);
                c.m_go.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void Flatten(Transform t, List<GameObject> tree)
        {
            tree.Add(t.gameObject);
            foreach (Transform child in t.m_children) Flatten(child, tree);
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_on) { mb.m_on = false; Call(mb, "OnDisable"); }
        }

        static void Kill(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.m_awoken) Call(mb, "OnDestroy");
            }
            c.m_destroyed = true;
        }

        // Lifecycle methods are found by name, public or not, on the script's class or any base below MonoBehaviour.
        static void Call(MonoBehaviour mb, string method)
        {
            Type type = mb.GetType();
            string key = type.FullName + ":" + method;
            if (!s_methods.TryGetValue(key, out MethodInfo mi))
            {
                for (Type t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    mi = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                s_methods[key] = mi;
            }
            if (mi != null) mi.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
        }
    }

    // Log lines go to standard error so that standard output stays the host's screen.
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    // Files under Engine.ResourcesPath, by path without extension: .txt -> TextAsset, .png -> blank Texture2D.
    // Null when there is no such file.
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(Engine.ResourcesPath, path);
            string n = Path.GetFileName(path);
            if (File.Exists(file + ".txt")) return new TextAsset(File.ReadAllText(file + ".txt")) { name = n };
            if (File.Exists(file + ".png")) return new Texture2D(1, 1) { name = n };
            return null;
        }
    }
}
