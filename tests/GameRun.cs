using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the game as the host starts it: a fresh engine, a save folder of its own, a fixed seed.</summary>
public class GameRun : IDisposable
{
    /// <summary>
    /// Each run gets its own save folder, so no records carry over between tests; Dispose deletes
    /// it.
    /// </summary>
    public readonly string m_saveDir = Path.Combine(Path.GetTempPath(), "dragonegg-test-" + Guid.NewGuid().ToString("N"));

    // The game's statics as a new process has them (captured once, before any run), put back before each run.
    static readonly List<KeyValuePair<FieldInfo, object>> s_statics = typeof(Game).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsInitOnly && !f.IsLiteral)
        .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();

    public GameRun(int seed = 1, bool start = true)
    {
        Clear();
        // Payments fail unless a test sets this, so a paid skip does nothing by default.
        AndroidPay.Instance.m_testPaid = false;
        Engine.PersistentDataPath = m_saveDir;
        // A fixed seed repeats the same boards, which lets tests name cells and egg ids.
        UnityEngine.Random.InitState(seed);
        // Passing start false lets a test save records before the game reads them.
        if (start) Program.Start();
    }

    static void Clear()
    {
        // The engine and statics are shared by the whole process, which is why tests do not run in
        // parallel.
        Engine.Reset();
        // Each field gets back the value captured on first use of GameRun. A reference field gets
        // back the same object, so changes made inside that object are not undone.
        foreach (var f in s_statics) f.Key.SetValue(null, f.Value);
        PlayerModel p = PlayerModel.GetInstence();
        p.isopenshop = p.isopenegg = p.isopengameui = p.isopenfirstcharge = false;
        BoxManager.GetInstance().lvinfo = null;     // the last level played: a Halloween one sends the map to HallowmasWindow
    }

    /// <summary>Quit and start again on the same save, as a new process would.</summary>
    public static void Restart()
    {
        // Statics are reset but m_saveDir stays, so the records on disk survive, as after a real
        // restart.
        Clear();
        Program.Start();
    }

    public static void Wait(float seconds) { Program.Run(seconds); }

    /// <summary>
    /// A missing or inactive control fails the test with its name and parameter.
    /// </summary>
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
        // The notice stays c_healthyGameTime seconds; one more is enough to be past it. The
        // first-charge offer may follow and is closed if so.
        Wait(HealthyGameWindow.c_healthyGameTime + 1);
        Click("btn_mid");
        Wait(1);
        if (UIManager.GetUI<FirstChargeWindow>() != null) { Click("btn_close"); Wait(1); }
    }

    /// <summary>Save records (table, key, value, ...) as a player would have them, then start and go to the map.</summary>
    public static void StartOnMap(params object[] records)
    {
        // Records come in triples, and table and key must be strings. A length that is not a
        // multiple of 3 throws.
        for (int i = 0; i < records.Length; i += 3)
            RecordManager.SaveRecord((string)records[i], (string)records[i + 1], records[i + 2]);
        Program.Start();
        ToMap();
    }

    /// <summary>From the map: open level lv's information and start it, past the AD gift box if it comes up,
    /// then give the loading `loading` seconds (0 to watch it).</summary>
    public static void EnterLevel(int lv, float loading = 2)
    {
        // The map has 8 level buttons per set: level 20 uses button 3, and level 8 uses button 7.
        Click("Level_Item_btn_" + (lv - 1) % 8, lv.ToString());
        Click("btn_start");
        Wait(1.1f);
        // If the information window is still up after 1.1 s, the AD gift box is showing and is
        // closed.
        if (UIManager.GetUI<LevelInformationWindow>() != null) Click("btn_AD_Close");
        Wait(loading);
    }

    /// <summary>The id of the box in board cell x|y, 0 for an empty cell.</summary>
    public static int Cell(int x, int y)
    {
        Game.BoxData b = Game.GetInstence().all_box_data[x, y];
        return b.is_null ? 0 : b.Data.GetInt("ID");
    }

    public void Dispose()
    {
        Engine.Reset();
        // Only IOException is swallowed.
        try { Directory.Delete(m_saveDir, true); } catch (IOException) { }
    }
}
