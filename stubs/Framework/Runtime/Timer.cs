// Replacement for the app framework's Timer: delayed and repeating callbacks on the engine's simulated clock
// (Time.time, checked on Engine.FrameTick); cleared on Engine.Resetting.
using System.Collections.Generic;
using UnityEngine;

public delegate void TimerCallBack(params object[] objs);

public class TimerEvent
{
    internal string m_timerName;
    internal float m_space;        // seconds between calls
    internal int m_count;          // calls left; at or below 0: until destroyed
    internal float m_nextTime;     // Time.time of the next call
    internal bool m_isDone;
    internal TimerCallBack m_callBack;
    internal object[] m_objs;
}

public static class Timer
{
    static readonly List<TimerEvent> s_timers = new List<TimerEvent>();

    static Timer()
    {
        Engine.FrameTick += Tick;
        Engine.Resetting += s_timers.Clear;
    }

    public static TimerEvent DelayCallBack(float delay, TimerCallBack callBack, params object[] objs)
    {
        return Add(delay, 1, null, callBack, objs);
    }

    // Calls callBack every `space` seconds, `count` times (-1: until DestroyTimer). A timer of the same name is
    // replaced. The simulated clock has no time scale, so ignoreTimeScale changes nothing.
    public static TimerEvent AddTimer(float space, bool ignoreTimeScale, int count, string name, TimerCallBack callBack, params object[] objs)
    {
        DestroyTimer(name);
        return Add(space, count, name, callBack, objs);
    }

    public static void DestroyTimer(string name)
    {
        foreach (TimerEvent t in s_timers.FindAll(t => t.m_timerName == name)) End(t);
    }

    public static void DestroyTimer(TimerEvent timer)
    {
        if (timer != null) End(timer);
    }

    static TimerEvent Add(float space, int count, string name, TimerCallBack callBack, object[] objs)
    {
        TimerEvent t = new TimerEvent { m_timerName = name, m_space = space, m_count = count, m_nextTime = Time.time + space, m_callBack = callBack, m_objs = objs };
        s_timers.Add(t);
        return t;
    }

    static void End(TimerEvent t)
    {
        t.m_isDone = true;
        s_timers.Remove(t);
    }

    static void Tick()
    {
        foreach (TimerEvent t in s_timers.ToArray())
            while (!t.m_isDone && Time.time >= t.m_nextTime)
            {
                t.m_nextTime += t.m_space;
                if (--t.m_count == 0) End(t);
                t.m_callBack(t.m_objs);
            }
    }
}
