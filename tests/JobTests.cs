using UnityEngine;
using Xunit;

/// <summary>One short test a job of JOBS.md, through the game as the host joins it.</summary>
public class JobTests
{
    [Fact]
    public void Job01_Start_ShowsNoticeThenLoginWithVersion()
    {
        using (new GameRun())
        {
            GameRun.Window<HealthyGameWindow>();
            Assert.Null(UIManager.GetUI<LoginWindow>());
            GameRun.Wait(HealthyGameWindow.c_healthyGameTime + 0.5f);
            Assert.Null(UIManager.GetUI<HealthyGameWindow>());
            Assert.Equal("Version:1.0.0", GameRun.Text<LoginWindow>("txt_version"));
            Assert.Equal(5, PlayerModel.GetInstence().GetHealthPower());
        }
    }
}
