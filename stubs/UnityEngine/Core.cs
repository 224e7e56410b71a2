// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, WaitForEndOfFrame): a plain object tree with components and coroutines.
// The lifecycle (Awake, OnEnable, Start, Update, ...) is driven by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_lastId;
        readonly int m_id = ++s_lastId;
        string m_name;
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return m_id; }

        public static void Destroy(Object obj) { Engine.DestroyLater(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        // Unity's null semantics: a destroyed object equals null and is false.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool na = IsNull(a), nb = IsNull(b);
            return na || nb ? na && nb : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        bool m_active = true;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        // components: typeof(RectTransform) gives a RectTransform instead of a Transform (the callers pass no other).
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Only RectTransform is read from components, and other types are ignored, unlike
            // Unity, which adds each listed component.
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.m_go = this;
            m_components.Add(transform);
            Engine.s_roots.Add(this);
        }

        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get { return m_active && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            Engine.Refresh(transform);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb) Engine.Added(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.m_components) if (c is T x) list.Add(x);
            foreach (Transform child in t.m_children) Collect(child, includeInactive, list);
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;

        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go == null ? null : m_go.transform; } }
        public override string name
        {
            get { return m_go == null ? base.name : m_go.name; }
            set { if (m_go == null) base.name = value; else m_go.name = value; }
        }

        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && m_go != null) Engine.RefreshOne(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_on, m_started;
        internal readonly List<Coroutine> m_routines = new List<Coroutine>();

        // Runs the routine up to its first yield now; Engine.Update resumes it.
        public void StartCoroutine(IEnumerator routine)
        {
            if (m_go == null || !m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return;
            }
            // This stub returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine.
            Coroutine c = new Coroutine(this, routine);
            m_routines.Add(c);
            c.Step();
        }
        /// <summary>
        /// Internal here, unlike Unity's public StopAllCoroutines, so game scripts cannot call it.
        /// </summary>
        internal void StopAllCoroutines()
        {
            foreach (Coroutine c in m_routines) c.m_done = true;
            m_routines.Clear();
        }
    }

    public sealed class WaitForEndOfFrame { }

    // A running IEnumerator: whatever it yields (`null`, WaitForEndOfFrame), it resumes next frame.
    sealed class Coroutine
    {
        readonly MonoBehaviour m_owner;
        readonly IEnumerator m_routine;
        internal bool m_done;
        int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        internal bool Ready { get { return !m_done && Engine.s_frame > m_frame; } }

        internal void Step()
        {
            m_frame = Engine.s_frame;
            if (!m_routine.MoveNext())
            {
                m_done = true;
                m_owner.m_routines.Remove(this);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        // World values: the parent's position plus the local position scaled by the parent's world scale;
        // angles add up along the tree.
        public Vector3 position
        {
            // Parent rotation is ignored here. In Unity, a rotated parent also rotates the child's
            // offset.
            get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.WorldScale, localPosition); }
            set { localPosition = m_parent == null ? value : Divide(value - m_parent.position, m_parent.WorldScale); }
        }
        public Vector3 eulerAngles
        {
            // Angles are summed per axis here, unlike Unity, which combines rotations as
            // quaternions.
            get { return m_parent == null ? localEulerAngles : m_parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = m_parent == null ? value : value - m_parent.eulerAngles; }
        }
        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }
        Vector3 WorldScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.WorldScale, localScale); } }
        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public Transform parent { get { return m_parent; } set { SetParent(value); } }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = WorldScale, euler = eulerAngles;
            if (m_parent != null) m_parent.m_children.Remove(this); else Engine.s_roots.Remove(gameObject);
            m_parent = p;
            if (p != null) p.m_children.Add(this); else Engine.s_roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                localScale = p == null ? scale : Divide(scale, p.WorldScale);
                eulerAngles = euler;
            }
            Engine.Refresh(this);
        }

        public void SetAsLastSibling()
        {
            // A root object is left in place here, while Unity moves it last among the scene's
            // root objects.
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Add(this);
        }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Equal to localPosition here, unlike Unity, where anchoredPosition is measured from
            // the anchors.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 sizeDelta { get; set; }
    }
}
