// Replacement for the app framework's ApplicationStatusManager and IApplicationStatus: the app is in one status at a
// time (login, main menu, game ...); one instance per status class, made on demand; cleared on Engine.Resetting.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class IApplicationStatus
{
    public virtual void OnEnterStatus() { }
    public virtual void OnExitStatus() { }
}

public static class ApplicationStatusManager
{
    public static IApplicationStatus s_currentAppStatus;
    static readonly Dictionary<Type, IApplicationStatus> s_status = new Dictionary<Type, IApplicationStatus>();

    static ApplicationStatusManager()
    {
        Engine.Resetting += () => { s_status.Clear(); s_currentAppStatus = null; };
    }

    public static T GetStatus<T>() where T : IApplicationStatus { return (T)GetStatus(typeof(T)); }

    public static void EnterStatus<T>() where T : IApplicationStatus { EnterStatus(typeof(T)); }

    // statusName: a status class's name, in the game's assembly (Game: loaded here when no game code has run yet,
    // as for the first status) or in any loaded one
    public static void EnterStatus(string statusName)
    {
        EnterStatus(Type.GetType(statusName + ", Game", false)
            ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(statusName)).First(t => t != null));
    }

    static IApplicationStatus GetStatus(Type type)
    {
        IApplicationStatus status;
        if (!s_status.TryGetValue(type, out status)) s_status[type] = status = (IApplicationStatus)Activator.CreateInstance(type);
        return status;
    }

    static void EnterStatus(Type type)
    {
        if (s_currentAppStatus != null) s_currentAppStatus.OnExitStatus();
        s_currentAppStatus = GetStatus(type);
        s_currentAppStatus.OnEnterStatus();
    }
}
