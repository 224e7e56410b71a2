// Replacement for the app framework's GameObjectManager: objects built from view files, kept in a pool by
// view name (the root's name) for reuse.
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectManager
{
    static readonly Dictionary<string, List<GameObject>> s_pool = new Dictionary<string, List<GameObject>>();
    static GameObject s_root;

    static GameObjectManager()
    {
        Engine.Resetting += s_pool.Clear;
    }

    // A pooled object of that view, or a new one, under parent (null: a root object).
    public static GameObject CreateGameObjectByPool(string name, GameObject parent = null, bool isSetActive = true)
    {
        Transform p = parent == null ? null : parent.transform;
        List<GameObject> list;
        GameObject go;
        if (s_pool.TryGetValue(name, out list) && list.Count > 0)
        {
            go = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            go.transform.SetParent(p, false);
        }
        else go = ViewLoader.Build(name, p);
        go.SetActive(isSetActive);
        return go;
    }

    // Back to the pool (inactive, under the root "GameObjectPool"), or destroyed for good.
    public static void DestroyGameObjectByPool(GameObject go, bool isDestroy = false)
    {
        if (!go) return;
        if (isDestroy) { Object.Destroy(go); return; }
        List<GameObject> list;
        if (!s_pool.TryGetValue(go.name, out list)) s_pool[go.name] = list = new List<GameObject>();
        if (list.Contains(go)) return;
        if (!s_root) s_root = new GameObject("GameObjectPool");
        go.SetActive(false);
        go.transform.SetParent(s_root.transform, false);
        list.Add(go);
    }

    // Back to the pool after delay seconds.
    public static void DestroyGameObjectByPool(GameObject go, float delay)
    {
        Timer.DelayCallBack(delay, o => DestroyGameObjectByPool(go));
    }
}
