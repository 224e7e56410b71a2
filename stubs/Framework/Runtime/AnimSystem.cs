// Replacement for the app framework's AnimSystem: tweens of position, anchored position, scale, rotation, alpha and
// colour over the engine's simulated time (stepped on Engine.FrameTick, cleared on Engine.Resetting), eased by
// InterpType, after a delay. A run goes from -> to (from null: the value when the run starts); RepeatType.PingPang
// runs back and forth repeatCount times (-1: until stopped). The callback gets its args after each run. The simulated
// clock has no time scale, so isIgnoreTimeScale changes nothing.
// The methods whose first parameter is `this GameObject` are also the GameObject extension forms.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public delegate void AnimCallBack(params object[] args);

public enum InterpType { Default, InBack, InCubic, InExpo, InOutExpo, InoutCubic, InoutQuad, OutCubic, OutExpo, OutQuad }

public enum RepeatType { Once, PingPang }

public enum PathType { Bezier2 }

public class AnimData
{
    internal GameObject m_animObject;
    internal float m_runStart;              // Time.time when the current run starts (the first one: after the delay)
    internal float m_time;                  // seconds per run
    internal int m_runs;
    internal InterpType m_interp;
    internal RepeatType m_repeatType;
    internal int m_repeatCount;
    internal Func<Action<float>> m_begin;   // reads the start values, answers the setter for progress 0..1
    internal Action<float> m_set;
    internal AnimCallBack m_callBack;
    internal object[] m_args;
    internal bool m_isDone;
}

public static class AnimSystem
{
    static readonly List<AnimData> s_anims = new List<AnimData>();

    static AnimSystem()
    {
        Engine.FrameTick += Tick;
        Engine.Resetting += s_anims.Clear;
    }

    // isLocal: localPosition, else position. customMethod: the callers pass none; it is not used.
    public static AnimData Move(this GameObject animObject, Vector3? from, Vector3 to, float delayTime = 0, float time = 0.5f,
        bool isLocal = true, InterpType interp = InterpType.Default, bool isIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once,
        int repeatCount = -1, AnimCallBack customMethod = null, AnimCallBack callBack = null, params object[] args)
    {
        Transform t = animObject.transform;
        return Add(animObject, delayTime, time, interp, repeatType, repeatCount, callBack, args, Vectors(from, to,
            () => isLocal ? t.localPosition : t.position, v => { if (isLocal) t.localPosition = v; else t.position = v; }));
    }

    // The RectTransform's anchoredPosition3D.
    public static AnimData UguiMove(GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, float delayTime = 0,
        InterpType interp = InterpType.Default, bool isIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        AnimCallBack callBack = null, params object[] args)
    {
        RectTransform t = (RectTransform)animObject.transform;
        return Add(animObject, delayTime, time, interp, repeatType, repeatCount, callBack, args,
            Vectors(from, to, () => t.anchoredPosition3D, v => t.anchoredPosition3D = v));
    }

    public static AnimData Scale(GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, InterpType interp = InterpType.Default,
        bool isIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1, float delayTime = 0)
    {
        Transform t = animObject.transform;
        return Add(animObject, delayTime, time, interp, repeatType, repeatCount, null, null, Vectors(from, to, () => t.localScale, v => t.localScale = v));
    }

    // localEulerAngles (isLocal: the callers pass true).
    public static AnimData Rotate(this GameObject animObject, Vector3? from, Vector3 to, float time = 0.5f, float delayTime = 0,
        bool isLocal = true, InterpType interp = InterpType.Default, bool isIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once,
        int repeatCount = -1, AnimCallBack callBack = null)
    {
        Transform t = animObject.transform;
        return Add(animObject, delayTime, time, interp, repeatType, repeatCount, callBack, null,
            Vectors(from, to, () => t.localEulerAngles, v => t.localEulerAngles = v));
    }

    // Alpha of the Graphics (Image, Text) and SpriteRenderers on the object, and on its children when isChild.
    public static AnimData UguiAlpha(GameObject animObject, float? from, float to, float time = 0.5f, float delayTime = 0,
        InterpType interp = InterpType.Default, bool isChild = true, bool isIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once,
        int repeatCount = -1, AnimCallBack callBack = null, params object[] args)
    {
        return Add(animObject, delayTime, time, interp, repeatType, repeatCount, callBack, args, Colors(animObject, isChild,
            c => from.HasValue ? new Color(c.r, c.g, c.b, from.Value) : c, c => new Color(c.r, c.g, c.b, to)));
    }

    public static AnimData AlphaTo(this GameObject animObject, float? from, float to, float time = 0.5f, float delayTime = 0,
        InterpType interp = InterpType.Default, bool isIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once, int repeatCount = -1,
        bool isChild = false)
    {
        return UguiAlpha(animObject, from, to, time, delayTime, interp, isChild, isIgnoreTimeScale, repeatType, repeatCount);
    }

    public static AnimData UguiColor(GameObject animObject, Color? from, Color to, float time = 0.5f, float delayTime = 0,
        InterpType interp = InterpType.Default, bool isChild = true, bool isIgnoreTimeScale = false, RepeatType repeatType = RepeatType.Once,
        int repeatCount = -1, AnimCallBack callBack = null)
    {
        return Add(animObject, delayTime, time, interp, repeatType, repeatCount, callBack, null, Colors(animObject, isChild, c => from ?? c, c => to));
    }

    // World position along a quadratic bezier (PathType.Bezier2). bezierContral = {side, along}: the control point
    // lies at the middle of from -> to, moved `along` * the distance forward and `side` * the distance sideways (in x/y).
    public static AnimData BezierMove(GameObject animObject, Vector3? from, Vector3 to, float time, float[] bezierContral, float delayTime = 0,
        InterpType interp = InterpType.Default, bool isIgnoreTimeScale = false, PathType pathType = PathType.Bezier2,
        AnimCallBack callBack = null, params object[] args)
    {
        Transform t = animObject.transform;
        return Add(animObject, delayTime, time, interp, RepeatType.Once, -1, callBack, args, () =>
        {
            Vector3 a = from ?? t.position, d = to - a;
            Vector3 c = a + d * (0.5f + bezierContral[1]) + new Vector3(-d.y, d.x, 0) * bezierContral[0];
            return p => t.position = a * ((1 - p) * (1 - p)) + c * (2 * (1 - p) * p) + to * (p * p);
        });
    }

    // isCallBack (both forms): the callers pass false; it is not used.
    public static void StopAnim(this GameObject animObject, bool isCallBack = false)
    {
        foreach (AnimData a in s_anims.FindAll(a => ReferenceEquals(a.m_animObject, animObject))) StopAnim(a);
    }

    // animData may be null (GameUIWindow.ShowDarkBg stops a flash that may not have started)
    public static void StopAnim(AnimData animData, bool isCallBack = false)
    {
        if (animData == null) return;
        animData.m_isDone = true;
        s_anims.Remove(animData);
    }

    static AnimData Add(GameObject animObject, float delayTime, float time, InterpType interp, RepeatType repeatType, int repeatCount,
        AnimCallBack callBack, object[] args, Func<Action<float>> begin)
    {
        AnimData a = new AnimData { m_animObject = animObject, m_runStart = Time.time + delayTime, m_time = time, m_interp = interp,
            m_repeatType = repeatType, m_repeatCount = repeatCount, m_begin = begin, m_callBack = callBack, m_args = args };
        s_anims.Add(a);
        return a;
    }

    static Func<Action<float>> Vectors(Vector3? from, Vector3 to, Func<Vector3> get, Action<Vector3> set)
    {
        return () => { Vector3 a = from ?? get(); return p => set(a + (to - a) * p); };
    }

    static Func<Action<float>> Colors(GameObject animObject, bool isChild, Func<Color, Color> fromOf, Func<Color, Color> toOf)
    {
        return () =>
        {
            Action<float> set = p => { };
            foreach (Component c in isChild ? animObject.GetComponentsInChildren<Component>(true) : animObject.GetComponents<Component>())
            {
                Graphic g = c as Graphic;
                SpriteRenderer r = c as SpriteRenderer;
                if (g == null && r == null) continue;
                Color now = g != null ? g.color : r.color, a = fromOf(now), b = toOf(now);
                set += p =>
                {
                    Color v = new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
                    if (g != null) g.color = v; else if (r != null) r.color = v;    // a destroyed one equals null
                };
            }
            return set;
        };
    }

    static float Ease(InterpType interp, float t)
    {
        switch (interp)
        {
            case InterpType.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
            case InterpType.InCubic: return t * t * t;
            case InterpType.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
            case InterpType.InOutExpo:
                return t == 0 || t == 1 ? t : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, 10 - 20 * t)) / 2;
            case InterpType.InoutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
            case InterpType.InoutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
            case InterpType.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
            case InterpType.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
            case InterpType.OutQuad: return 1 - (1 - t) * (1 - t);
            default: return t;
        }
    }

    // A run that reaches its end sets the end value, then the next run starts where it ended.
    static void Tick()
    {
        foreach (AnimData a in s_anims.ToArray())
        {
            if (!a.m_animObject) a.m_isDone = true;
            while (!a.m_isDone && Time.time >= a.m_runStart)
            {
                if (a.m_set == null) a.m_set = a.m_begin();
                float p = a.m_time > 0 ? Mathf.Min(1, (Time.time - a.m_runStart) / a.m_time) : 1, e = Ease(a.m_interp, p);
                a.m_set(a.m_runs % 2 == 0 ? e : 1 - e);
                if (p < 1) break;
                a.m_runStart += a.m_time;
                if (a.m_repeatType == RepeatType.Once || ++a.m_runs == a.m_repeatCount) a.m_isDone = true;
                if (a.m_callBack != null) a.m_callBack(a.m_args);
            }
        }
        s_anims.RemoveAll(a => a.m_isDone);
    }
}
