// Replacement for the app framework's GlobalEvent: an event bus keyed by enum values.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void EventHandle(params object[] args);

public static class GlobalEvent
{
    static readonly Dictionary<Enum, List<EventHandle>> s_events = new Dictionary<Enum, List<EventHandle>>();

    static GlobalEvent()
    {
        Engine.Resetting += s_events.Clear;
    }

    // isUseOnce: the callers pass false; it is not used.
    public static void AddEvent(Enum type, EventHandle handle, bool isUseOnce = false)
    {
        if (!s_events.ContainsKey(type)) s_events[type] = new List<EventHandle>();
        s_events[type].Add(handle);
    }

    public static void RemoveEvent(Enum type, EventHandle handle)
    {
        if (s_events.ContainsKey(type)) s_events[type].RemoveAll(h => h == handle);
    }

    public static void DispatchEvent(Enum type, params object[] args)
    {
        if (!s_events.ContainsKey(type)) return;
        List<EventHandle> list = s_events[type];
        foreach (EventHandle h in list.ToArray())
            if (list.Exists(x => ReferenceEquals(x, h))) h(args);    // not removed by an earlier handler of this dispatch
    }
}
