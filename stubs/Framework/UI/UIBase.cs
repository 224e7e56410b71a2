// Replacement for the app framework's UIBase: a window's or item's script; finds the objects of its view
// by name, sets them, takes clicks, and makes/destroys items (views) inside itself.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBase : MonoBehaviour
{
    static int s_count;

    public int UIID;
    public string UIEventKey;

    Dictionary<string, GameObject> m_objects;
    readonly List<UIClickListener> m_listeners = new List<UIClickListener>();
    readonly List<UIBase> m_items = new List<UIBase>();

    public RectTransform RectTransform { get { return (RectTransform)transform; } }

    // Indexes every object under the root (the root too) by name; the first of a name wins.
    public void Init(int id)
    {
        UIID = id;
        UIEventKey = name + id;
        m_objects = new Dictionary<string, GameObject>();
        Index(transform);
    }

    void Index(Transform t)
    {
        if (!m_objects.ContainsKey(t.name)) m_objects[t.name] = t.gameObject;
        foreach (Transform child in t) Index(child);
    }

    public GameObject GetGameObject(string name)
    {
        if (m_objects == null) Init(0);
        GameObject go;
        if (!m_objects.TryGetValue(name, out go)) throw new Exception("view '" + this.name + "' has no object '" + name + "'");
        return go;
    }

    T Get<T>(string name) where T : Component
    {
        T c = GetGameObject(name).GetComponent<T>();
        if (c == null) throw new Exception("view '" + this.name + "': object '" + name + "' has no " + typeof(T).Name);
        return c;
    }

    public Image GetImage(string name) { return Get<Image>(name); }
    public Slider GetSlider(string name) { return Get<Slider>(name); }
    public Button GetButton(string name) { return Get<Button>(name); }
    public ScrollRect GetScrollRect(string name) { return Get<ScrollRect>(name); }
    public Canvas GetCanvas(string name) { return Get<Canvas>(name); }
    public RectTransform GetRectTransform(string name) { return Get<RectTransform>(name); }

    public void SetText(string name, string text) { Get<Text>(name).text = text; }
    public void SetActive(string name, bool active) { GetGameObject(name).SetActive(active); }

    // Turns the object's clicks (its Button and click listener) on or off.
    public void SetEnabeled(string name, bool enabled)
    {
        foreach (Behaviour b in GetGameObject(name).GetComponents<Behaviour>())
            if (b is Button || b is UIClickListener) b.enabled = enabled;
    }

    // World position (islocal: the callers pass false).
    public Vector3 GetPosition(string name, bool islocal = false) { return GetGameObject(name).transform.position; }

    // Local position (no coordinates: back to the parent's origin; islocal: the callers pass true).
    public void SetPosition(string name, float x = 0, float y = 0, float z = 0, bool islocal = true)
    {
        GetGameObject(name).transform.localPosition = new Vector3(x, y, z);
    }

    public void SetScale(string name, float x, float y) { GetGameObject(name).transform.localScale = new Vector3(x, y, 1); }
    public void SetSizeDelta(float width, float height) { RectTransform.sizeDelta = new Vector2(width, height); }

    // One handler per object: a new one replaces the old; parm comes back as InputUIOnClickEvent.m_pram.
    public void AddOnClickListener(string name, InputEventHandle<InputUIOnClickEvent> handler, string parm = null)
    {
        GameObject go = GetGameObject(name);
        UIClickListener l = go.GetComponent<UIClickListener>();
        if (l == null) l = go.AddComponent<UIClickListener>();
        l.m_handler = handler;
        l.m_pram = parm;
        if (!m_listeners.Contains(l)) m_listeners.Add(l);
    }

    public void RemoveAllListener()
    {
        foreach (UIClickListener l in m_listeners) DestroyImmediate(l);
        m_listeners.Clear();
    }

    // Builds view itemName (from the pool) under the object parentName; its script, or a plain UIBase.
    public UIBase CreateItem(string itemName, string parentName)
    {
        GameObject go = GameObjectManager.CreateGameObjectByPool(itemName, GetGameObject(parentName));
        UIBase item = go.GetComponent<UIBase>();
        if (item == null) item = go.AddComponent<UIBase>();
        item.Init(++s_count);
        m_items.Add(item);
        return item;
    }

    // isDestroy false: back to the pool for a later CreateItem of the same view.
    public void DestroyItem(UIBase item, bool isDestroy = true)
    {
        m_items.Remove(item);
        item.OnUIDestroy();
        GameObjectManager.DestroyGameObjectByPool(item.gameObject, isDestroy);
    }

    public void CleanItem(bool isDestroy = true)
    {
        foreach (UIBase item in m_items.ToArray()) DestroyItem(item, isDestroy);
    }

    protected virtual void OnUIDestroy() { }
}
