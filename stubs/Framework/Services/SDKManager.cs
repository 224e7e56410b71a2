// Stand-in for the platform SDKs (SDKManager): analytics (Log writes the event to the log), ads (an ad is always
// ready, and PlayAD reports it watched at once through s_OnADPlayed, which the game's ADMain hooks) and sign-in
// (Login answers the local account, Environment.UserName, at once).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SDKManager
{
    public static Action<ADType, string> s_OnADPlayed;

    static SDKManager()
    {
        Engine.Resetting += () => s_OnADPlayed = null;
    }

    public static void Log(string eventName, Dictionary<string, object> data)
    {
        Debug.Log("[analytics] " + eventName + " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value)));
    }

    public static void LoadAD(ADType type, string tag)
    {
        Debug.Log("[ads] " + type + " ad ready for " + tag);
    }

    public static void PlayAD(ADType type, string tag)
    {
        Debug.Log("[ads] " + type + " ad watched for " + tag);
        if (s_OnADPlayed != null) s_OnADPlayed(type, tag);
    }

    public static void Login(Action<string> onAccount)
    {
        onAccount(Environment.UserName);
    }
}
