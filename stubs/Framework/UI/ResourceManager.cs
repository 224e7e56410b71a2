// Replacement for the app framework's ResourceManager and MemoryManager: a resource found by its file name
// anywhere under the Resources folder, loaded once and kept; a list preloaded one a frame with its progress.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ResourceManager
{
    static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
    static Dictionary<string, string> s_paths;

    static ResourceManager() { Engine.Resetting += s_loaded.Clear; }

    // By name without extension (.txt -> TextAsset, .png -> Texture2D); null if there is none.
    public static Object Load(string name)
    {
        Object o;
        if (s_loaded.TryGetValue(name, out o)) return o;
        if (s_paths == null)
        {
            s_paths = new Dictionary<string, string>();
            List<string> files = new List<string>(Directory.GetFiles(Engine.ResourcesPath, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                string rel = Path.GetRelativePath(Engine.ResourcesPath, f);
                rel = Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)).Replace('\\', '/');
                if (!s_paths.ContainsKey(Path.GetFileName(rel))) s_paths[Path.GetFileName(rel)] = rel;
            }
        }
        string path;
        if (!s_paths.TryGetValue(name, out path)) return null;
        o = Resources.Load(path);
        s_loaded[name] = o;
        return o;
    }

    public static T Load<T>(string name) where T : Object { return Load(name) as T; }

    internal static void UnLoad(string name) { s_loaded.Remove(name); }
}

public class LoadState
{
    public float progress;
    public bool isDone;
}

public static class MemoryManager
{
    static readonly List<Action> s_loads = new List<Action>();

    static MemoryManager()
    {
        Engine.FrameTick += () => { foreach (Action step in s_loads.ToArray()) step(); };
        Engine.Resetting += s_loads.Clear;
    }

    // One resource a frame through ResourceManager; callBack gets the state after each (a name with no
    // resource is logged as an error and counted).
    public static void LoadRes(List<string> names, Action<LoadState> callBack)
    {
        LoadState state = new LoadState();
        int done = 0;
        Action step = null;
        step = () =>
        {
            if (done < names.Count && ResourceManager.Load(names[done]) == null)
                Debug.LogError("MemoryManager.LoadRes: no resource named '" + names[done] + "'");
            done = Math.Min(done + 1, names.Count);
            state.progress = names.Count == 0 ? 1f : (float)done / names.Count;
            state.isDone = done == names.Count;
            if (state.isDone) s_loads.Remove(step);
            callBack(state);
        };
        s_loads.Add(step);
    }

    public static void UnLoadRes(List<string> names)
    {
        foreach (string name in names) ResourceManager.UnLoad(name);
    }
}
