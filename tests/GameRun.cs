using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the game as the host starts it: a fresh engine, a save folder of its own, a fixed seed.</summary>
public class GameRun : IDisposable
{
    public readonly string m_saveDir = Path.Combine(Path.GetTempPath(), "dragonegg-test-" + Guid.NewGuid().ToString("N"));

    public GameRun(int seed = 1, bool start = true)
    {
        Engine.Reset();
        AndroidPay.Instance.m_testPaid = false;
        Engine.PersistentDataPath = m_saveDir;
        UnityEngine.Random.InitState(seed);
        if (start) Program.Start();
    }

    public static void Wait(float seconds) { Program.Run(seconds); }

    public static void Click(string name, string param = null) { Assert.True(Program.Click(name, param), "no active " + name + " " + param); }

    public static T Window<T>() where T : UIWindowBase
    {
        T w = UIManager.GetUI<T>();
        Assert.True(w != null, typeof(T).Name + " is not open");
        return w;
    }

    public static string Text<T>(string name) where T : UIWindowBase
    {
        return Window<T>().GetGameObject(name).GetComponent<Text>().text;
    }

    public static bool Active<T>(string name) where T : UIWindowBase
    {
        return Window<T>().GetGameObject(name).activeInHierarchy;
    }

    /// <summary>Start, pass the notice, log in as a guest: the map is open.</summary>
    public static void ToMap()
    {
        Wait(HealthyGameWindow.c_healthyGameTime + 1);
        Click("btn_mid");
        Wait(1);
        if (UIManager.GetUI<FirstChargeWindow>() != null) { Click("btn_close"); Wait(1); }
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(m_saveDir, true); } catch (IOException) { }
    }
}
