// Replacement for the app framework's prefab loading: builds a window, item or effect from its view file.
//
// A view named N is the file N.txt found by name (in any sub-folder) under Resources/UI/ or Resources/Prefab/.
// Format, one line per GameObject; '#' starts a comment line, blank lines are ignored:
//   . LoginWindow                      the root object (named N) and its own components: path "."
//   lay_top/btn_shop Image Button      a path below the root ('/'-separated), then tokens split by spaces
//   pop inactive                       `inactive`: the object starts inactive (not for ".", see below)
//   img pos=10,-20 size=100,50         pos=x,y[,z] localPosition (= anchoredPosition3D), size=w,h sizeDelta,
//                                      scale=x,y,z localScale
//   egg_node DragonNode nextNode=egg_node2
// - Every object gets a RectTransform. A parent not listed yet is made empty from the path. File order =
//   sibling order.
// - A bare token is a component type by its simple class name, from any loaded assembly that uses UnityEngine.
// - Any other key=value sets the field or property `key` on the first component of that object that has
//   one: for a GameObject or component field the value is a path in this view ("." = the root; the component
//   of the field's type on that object); arrays and lists take comma-separated values; otherwise a
//   number, a string (no spaces) or true/false.
// - An empty file gives a root object only (a placeholder for missing art).
// - The root comes back inactive: whoever builds it (UIManager, GameObjectManager) activates it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class ViewLoader
{
    static readonly Dictionary<string, string[]> s_files = new Dictionary<string, string[]>();
    static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

    static ViewLoader() { Engine.Resetting += s_files.Clear; }

    public static GameObject Build(string name, Transform parent)
    {
        GameObject root = new GameObject(name, typeof(RectTransform));
        root.SetActive(false);
        Dictionary<string, GameObject> objs = new Dictionary<string, GameObject> { { ".", root } };
        List<KeyValuePair<GameObject, string>> sets = new List<KeyValuePair<GameObject, string>>();
        foreach (string raw in Lines(name))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            GameObject go = Make(tokens[0], objs);
            foreach (string tk in tokens.Skip(1))
            {
                int eq = tk.IndexOf('=');
                string key = eq < 0 ? tk : tk.Substring(0, eq), val = eq < 0 ? null : tk.Substring(eq + 1);
                if (tk == "inactive") go.SetActive(false);
                else if (key == "pos") go.transform.localPosition = Vec(val);
                else if (key == "scale") go.transform.localScale = Vec(val);
                else if (key == "size") ((RectTransform)go.transform).sizeDelta = Vec(val);
                else if (eq >= 0) sets.Add(new KeyValuePair<GameObject, string>(go, tk));
                else go.AddComponent(FindType(tk, name));
            }
        }
        foreach (KeyValuePair<GameObject, string> s in sets) Set(s.Key, s.Value, objs, name);
        if (parent != null) root.transform.SetParent(parent, false);
        return root;
    }

    static string[] Lines(string name)
    {
        string[] lines;
        if (s_files.TryGetValue(name, out lines)) return lines;
        string file = new[] { "UI", "Prefab" }.Select(d => Path.Combine(Engine.ResourcesPath, d))
            .Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, name + ".txt", SearchOption.AllDirectories))
            .FirstOrDefault();
        if (file == null) throw new Exception("view '" + name + "': no file " + name + ".txt under Resources/UI or Resources/Prefab");
        return s_files[name] = File.ReadAllLines(file);
    }

    static GameObject Make(string path, Dictionary<string, GameObject> objs)
    {
        GameObject go;
        if (objs.TryGetValue(path, out go)) return go;
        int slash = path.LastIndexOf('/');
        GameObject parent = slash < 0 ? objs["."] : Make(path.Substring(0, slash), objs);
        go = new GameObject(path.Substring(slash + 1), typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return objs[path] = go;
    }

    static Vector3 Vec(string val)
    {
        float[] f = val.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
    }

    static Type FindType(string typeName, string view)
    {
        Type type;
        if (!s_types.TryGetValue(typeName, out type))
        {
            Assembly engine = typeof(Component).Assembly;
            type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null) throw new Exception("view '" + view + "': no component type '" + typeName + "'");
            s_types[typeName] = type;
        }
        return type;
    }

    // key=value on the first component of go that has a field or property `key`.
    static void Set(GameObject go, string token, Dictionary<string, GameObject> objs, string view)
    {
        int eq = token.IndexOf('=');
        string key = token.Substring(0, eq), val = token.Substring(eq + 1);
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (Component c in go.GetComponents<Component>())
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, flags);
                if (f != null) { f.SetValue(c, Value(val, f.FieldType, objs, view)); return; }
                PropertyInfo p = t.GetProperty(key, flags);
                if (p != null && p.CanWrite) { p.SetValue(c, Value(val, p.PropertyType, objs, view)); return; }
            }
        throw new Exception("view '" + view + "': no component of '" + go.name + "' has a member '" + key + "'");
    }

    static object Value(string val, Type type, Dictionary<string, GameObject> objs, string view)
    {
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            GameObject go;
            if (!objs.TryGetValue(val, out go)) throw new Exception("view '" + view + "': no object at path '" + val + "'");
            if (type == typeof(GameObject)) return go;
            Component c = go.GetComponent(type);
            if (c == null) throw new Exception("view '" + view + "': '" + val + "' has no " + type.Name);
            return c;
        }
        if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
        {
            Type elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            object[] items = val.Split(',').Select(v => Value(v, elem, objs, view)).ToArray();
            IList list = type.IsArray ? (IList)Array.CreateInstance(elem, items.Length) : (IList)Activator.CreateInstance(type);
            for (int i = 0; i < items.Length; i++)
                if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
            return list;
        }
        return Convert.ChangeType(val, type, CultureInfo.InvariantCulture);
    }
}
