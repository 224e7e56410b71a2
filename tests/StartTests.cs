using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start, through the game as the host joins it, and the host's own commands.</summary>
public class StartTests
{
    [Fact]
    public void Start_ShowsNoticeThenLoginWithVersion()
    {
        using (new GameRun())
        {
            GameRun.Window<HealthyGameWindow>();
            Assert.Null(UIManager.GetUI<LoginWindow>());
            // The extra half second makes sure the notice's display time has fully passed.
            GameRun.Wait(HealthyGameWindow.c_healthyGameTime + 0.5f);
            Assert.Null(UIManager.GetUI<HealthyGameWindow>());
            Assert.Equal("Version:1.0.0", GameRun.Text<LoginWindow>("txt_version"));
            Assert.Equal(5, PlayerModel.GetInstence().GetHealthPower());
        }
        using (new GameRun(1, start: false))            // the host: a command without its argument, or with a bad one, is answered with the usage
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter screen = new StringWriter();
            // The four commands before "wait 1" are each missing an argument or have a bad one, so
            // each should print the usage; "quit" ends Main.
            Console.SetIn(new StringReader("wait\nwait x\nclick\nseed y\nwait 1\nquit\n"));
            Console.SetOut(screen);
            try { Program.Main(new string[0]); }
            finally { Console.SetIn(input); Console.SetOut(output); }
            string[] lines = screen.ToString().Split('\n');
            // One usage line per bad command in the input above.
            Assert.Equal(4, lines.Count(l => l.StartsWith("commands:")));
            Assert.Contains("> quit", lines.Select(l => l.TrimEnd()));
        }
    }
}
