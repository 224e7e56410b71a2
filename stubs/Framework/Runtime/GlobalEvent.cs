// Replacement for the app framework's GlobalEvent: an event bus keyed by enum values.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void EventHandle(params object[] args);

public static class GlobalEvent
{
    class Listener { public EventHandle m_handle; public bool m_isUseOnce; }

    static readonly Dictionary<Enum, List<Listener>> s_events = new Dictionary<Enum, List<Listener>>();

    static GlobalEvent()
    {
        Engine.Resetting += s_events.Clear;
    }

    // isUseOnce: the handle is removed after the first dispatch it receives.
    public static void AddEvent(Enum type, EventHandle handle, bool isUseOnce = false)
    {
        if (!s_events.ContainsKey(type)) s_events[type] = new List<Listener>();
        s_events[type].Add(new Listener { m_handle = handle, m_isUseOnce = isUseOnce });
    }

    public static void RemoveEvent(Enum type, EventHandle handle)
    {
        if (s_events.ContainsKey(type)) s_events[type].RemoveAll(l => l.m_handle == handle);
    }

    public static void DispatchEvent(Enum type, params object[] args)
    {
        if (!s_events.ContainsKey(type)) return;
        List<Listener> list = s_events[type];
        foreach (Listener l in list.ToArray())
        {
            if (!list.Contains(l)) continue;    // removed by an earlier handler of this dispatch
            if (l.m_isUseOnce) list.Remove(l);
            l.m_handle(args);
        }
    }
}
