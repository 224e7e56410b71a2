// The host example: does Unity's part and no more. It creates the scene's ApplicationManager with the
// first status, runs frames of simulated time and reads commands, one a line, from standard input:
//   click NAME [PARAM] | wait SECONDS | show [WINDOW] | seed N | quit
// Saves go to the folder given by --save DIR (or the DRAGONEGG_SAVE_DIR setting).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Fixed step of one thirtieth of a second for every simulated frame, in Run and after each
    /// click.
    /// </summary>
    const float c_frame = 1f / 30f;

    public static void Main(string[] args)
    {
        int save = Array.IndexOf(args, "--save");
        // A --save with no folder after it is ignored.
        if (save >= 0 && save + 1 < args.Length) Engine.PersistentDataPath = args[save + 1];

        bool quit = false;
        // Ends the read loop once the engine reports quitting, whether from the quit command or
        // elsewhere.
        Engine.Quitting += () => quit = true;
        Start();

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without being echoed.
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            switch (w[0])
            {
                case "click" when w.Length > 1: Click(w[1], w.Length > 2 ? w[2] : null); break;
                // A missing or unparsable argument, such as "wait abc", fails its guard and prints
                // the usage line; decimals use a dot in any locale.
                case "wait" when w.Length > 1 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds): Run(seconds); break;
                case "show": Show(w.Length > 1 ? w[1] : null); break;
                case "seed" when w.Length > 1 && int.TryParse(w[1], out int seed): UnityEngine.Random.InitState(seed); break;
                case "quit": Engine.Quit(); break;
                default: Console.WriteLine("commands: click NAME [PARAM] | wait SECONDS | show [WINDOW] | seed N | quit"); break;
            }
        }
        // Input that ends without a quit command still quits the engine.
        if (!quit) Engine.Quit();
    }

    /// <summary>What Unity's scene does: the ApplicationManager with the first status, then the first frame.</summary>
    public static void Start()
    {
        var app = new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
        // Set before the first frame, since ApplicationManager.Start enters the status named here.
        app.m_Status = typeof(LoginStatus).Name;
        Run(c_frame);
    }

    public static void Run(float seconds)
    {
        // The 1e-4 tolerance keeps float error from adding a frame: one second runs 30 frames,
        // 0.05 runs two, and zero runs none.
        for (float t = 0; t < seconds - 1e-4f; t += c_frame) Engine.Update(c_frame);
    }

    /// <summary>
    /// Walks depth-first, parent before children; an inactive object hides its whole subtree.
    /// </summary>
    static IEnumerable<GameObject> Active(GameObject go)
    {
        if (!go.activeInHierarchy) yield break;
        yield return go;
        foreach (Transform c in go.transform)
            foreach (var d in Active(c.gameObject)) yield return d;
    }

    static string Param(GameObject go)
    {
        var l = go.GetComponent<UIClickListener>();
        return l != null ? l.m_pram : null;
    }

    public static bool Click(string name, string param = null)
    {
        // Matches the name, and also the listener's m_pram when a param is given.
        var hits = UIManager.GetOpenWindows().SelectMany(w => Active(w.gameObject))
            .Where(g => g.name == name && (param == null || Param(g) == param)).ToList();
        if (hits.Count == 0) { Console.WriteLine("no active object " + name + (param == null ? "" : " " + param)); return false; }
        // With several matches, the last in window and depth-first order is clicked; one frame
        // then runs so the click's effects show before the next command.
        Engine.Click(hits[hits.Count - 1]);
        Run(c_frame);
        return true;
    }

    static void Show(string window)
    {
        foreach (var w in UIManager.GetOpenWindows())
        {
            // && binds tighter than ||, so a window is skipped when another window was asked for,
            // or when it is inactive.
            if (window != null && w.GetType().Name != window || !w.gameObject.activeInHierarchy) continue;
            Console.WriteLine("[" + w.GetType().Name + "]");
            foreach (var g in Active(w.gameObject))
            {
                var s = new List<string>();
                var text = g.GetComponent<Text>();
                if (text != null && !string.IsNullOrEmpty(text.text)) s.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
                var img = g.GetComponent<Image>();
                if (img != null) s.Add(img.sprite != null ? "image " + img.sprite.name : "image");
                var sr = g.GetComponent<SpriteRenderer>();
                if (sr != null && sr.sprite != null) s.Add("sprite " + sr.sprite.name);
                var slider = g.GetComponent<Slider>();
                if (slider != null) s.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
                if (g.GetComponent<UIClickListener>() != null || g.GetComponent<Button>() != null)
                    s.Add("click" + (Param(g) == null ? "" : " " + Param(g)));
                // Objects with nothing to report are left out; positions print as world x and y
                // rounded to whole units.
                if (s.Count == 0) continue;
                Vector3 p = g.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:0},{2:0}) {3}", Path(g, w.gameObject), p.x, p.y, string.Join(" ", s)));
            }
        }
    }

    static string Path(GameObject g, GameObject root)
    {
        string p = g.name;
        // Prefixes ancestor names below root: with root W, child A and grandchild B, B gives
        // "A/B"; the root itself gives "W".
        for (Transform t = g.transform.parent; g != root && t != null && t.gameObject != root; t = t.parent) p = t.name + "/" + p;
        return p;
    }
}
