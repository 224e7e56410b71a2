/*
 * Drives the game through GameRun, which builds a run, clicks named buttons with an optional
 * parameter, advances time with Wait and reads window texts, then checks the map, its menus and
 * the records saved behind them. Each test holds a GameRun in a using block, so the run is
 * disposed at the end of the block. Runs built with start: false are first seeded with records by
 * StartOnMap, given in groups of three (group, key, value), before the map opens. Stamp gives the
 * wall-clock seconds that the health records are compared against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Log-in, the level map, level information, settings, the shop bar, alerts, sound and loading, then the rules they rest on.</summary>
public class MapAndMenuTests
{
    // PlayerModel's wall-clock time stamp: seconds since 2017-06-01 (UTC, as local time)
    static int Stamp() { return (int)(DateTime.Now - new DateTime(2017, 6, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime()).TotalSeconds; }

    /// <summary>
    /// Reads a text element of the shop bar window by its object name.
    /// </summary>
    static string Bar(string name) { return GameRun.Text<ShopBarWindow>(name); }

    // An object of the map's page Level_Item_{page} (its stars start inactive).
    static GameObject Map(string name, int page = 0)
    {
        // The first search skips inactive objects, so the page itself must be active; the second
        // passes true so that inactive children, such as unlit stars, are found too. First throws
        // when nothing matches, which fails the test.
        Transform item = GameRun.Window<LevelWindow>().GetComponentsInChildren<Transform>().First(t => t.name == "Level_Item_" + page);
        return item.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    }

    static AudioSource Playing(string clipPrefix)
    {
        // Takes the first source on the AudioManager root whose clip name has the prefix, so the
        // same source object can be watched across waits.
        return Engine.Roots.First(g => g.name == "AudioManager").GetComponents<AudioSource>().First(s => s.clip.name.StartsWith(clipPrefix));
    }

    [Fact]
    public void LogIn_SavesAccountOrGuestIdReadBackAfterRestart()
    {
        using (new GameRun())
        {
            // Waits out the notice's display time plus half a second, so that the log-in button
            // exists.
            GameRun.Wait(HealthyGameWindow.c_healthyGameTime + 0.5f);
            GameRun.Click("btn_facebook");
            GameRun.Wait(1);
            GameRun.Window<LevelWindow>();
            GameRun.Window<ShopBarWindow>();
            // Either pop-up may open over the map first, so either one passes.
            Assert.True(UIManager.GetUI<FirstChargeWindow>() != null || UIManager.GetUI<SignInWindow>() != null);
            // Log-in stores the OS user name as the account.
            Assert.Equal(Environment.UserName, RecordManager.GetStringRecord("PlayerInfo", "Account"));

            // After a restart the account is loaded from the record into PlayerModel.hero.
            GameRun.Restart();
            Assert.Equal(Environment.UserName, PlayerModel.hero.account);
            GameRun.ToMap();
            string mid = RecordManager.GetStringRecord("PlayerInfo", "Mid");
            // The mid is 32 characters long; the second restart checks that it is read back and
            // then kept unchanged.
            Assert.Equal(32, mid.Length);

            GameRun.Restart();
            Assert.Equal(mid, PlayerModel.hero.mid);
            GameRun.ToMap();
            Assert.Equal(mid, RecordManager.GetStringRecord("PlayerInfo", "Mid"));
        }
    }

    [Fact]
    public void LevelMap_NumbersStarsOpenLevelsAndClick()
    {
        using (new GameRun(1, start: false))
        {
            // Two cleared stages open levels up to 3, so clicking level 4 below opens no
            // information window and level 3 does.
            GameRun.StartOnMap("stage_star", "1", 3, "stage_star", "2", 1, "PlayerInfo", "ClearStage", 2);
            Assert.Equal("1", Map("txt_num_0_1_0").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("8", Map("txt_num_0_1_7").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Map("start_on_0_2_0").activeInHierarchy);
            Assert.True(Map("start_on_0_0_1").activeInHierarchy);
            Assert.False(Map("start_on_0_1_1").activeInHierarchy);
            Assert.False(Map("img_egg_3_2").activeSelf);
            Assert.True(Map("img_egg_3_3").activeSelf);

            // The second argument is the button's parameter, here the level number.
            GameRun.Click("Level_Item_btn_3", "4");
            GameRun.Wait(0.5f);
            Assert.Null(UIManager.GetUI<LevelInformationWindow>());
            GameRun.Click("Level_Item_btn_2", "3");
            GameRun.Wait(0.5f);
            Assert.Equal("关卡 3", GameRun.Text<LevelInformationWindow>("txt_lv"));
        }
        using (new GameRun(1, start: false))
        {
            // Pages hold eight levels each: index 7 of page 0 reads 8 and page 1 starts at 9, so
            // page 2 starts at 17 and its index 3 reads 20, while index 4 is blank.
            GameRun.StartOnMap("PlayerInfo", "ClearStage", 19);
            Assert.Equal("9", Map("txt_num_0_1_0", 1).GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("20", Map("txt_num_0_1_3", 2).GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("", Map("txt_num_0_1_4", 2).GetComponent<UnityEngine.UI.Text>().text);
            // Index 7 of page 1 is level 16, which is open because 19 stages are cleared.
            GameRun.Click("Level_Item_btn_7", "16");
            GameRun.Wait(0.5f);
            Assert.Equal("关卡 16", GameRun.Text<LevelInformationWindow>("txt_lv"));
        }
    }

    [Fact]
    public void LevelInformation_ShowsTheLevelAndStartsIt()
    {
        using (new GameRun(1, start: false))
        {
            // Two saved stars light start_on_0 and start_on_1 but not start_on_2. Two of item 302
            // fill slot 1 and hide its add button, while slot 0 keeps its add button.
            GameRun.StartOnMap("player_item", "302", 2, "stage_star", "1", 2, "PlayerInfo", "ClearStage", 1);
            GameRun.Click("Level_Item_btn_0", "1");
            GameRun.Wait(0.5f);
            Assert.Equal("关卡 1", GameRun.Text<LevelInformationWindow>("txt_lv"));
            // The target count for item 10000 comes from the level config, so it is read through
            // GetTarget and not written as a number.
            Assert.Equal(PlayerModel.GetInstence().GetTarget(1)[10000].ToString(), GameRun.Text<LevelInformationWindow>("tg_txt_num_0"));
            Assert.False(GameRun.Active<LevelInformationWindow>("tg_item_1"));
            Assert.True(GameRun.Active<LevelInformationWindow>("start_on_1"));
            Assert.False(GameRun.Active<LevelInformationWindow>("start_on_2"));
            Assert.Equal("2", GameRun.Text<LevelInformationWindow>("own_txt_num_1"));
            Assert.True(GameRun.Active<LevelInformationWindow>("own_btn_add_0"));
            Assert.False(GameRun.Active<LevelInformationWindow>("own_btn_add_1"));

            GameRun.Click("btn_start");
            // Read right after the click, before any wait, health still shows 5.
            Assert.Equal(5, PlayerModel.GetInstence().GetHealthPower());
            GameRun.Wait(1.1f);
            // After the delay an ad prompt can still hold the information window; closing it lets
            // the level open.
            if (UIManager.GetUI<LevelInformationWindow>() != null) GameRun.Click("btn_AD_Close");
            GameRun.Wait(1);
            GameRun.Window<GameUIWindow>();
            Assert.Equal(1, Game.GetInstence().now_lv);
        }
    }

    [Fact]
    public void Settings_VolumesChangeSaveOnCloseAndReadBack_ExitQuits()
    {
        using (new GameRun())
        {
            GameRun.ToMap();
            GameRun.Click("btn_setting");
            GameRun.Wait(0.6f);
            // Each minus step lowers the music by 1/15, so two steps give 1 - 2/15, about 0.8667.
            // The sound step is then overridden by setting the slider to 0.25.
            GameRun.Click("btn_music_sub");
            GameRun.Click("btn_music_sub");
            GameRun.Click("btn_sound_add");
            GameRun.Window<SettingWindow>().GetSlider("sound_slider").value = 0.25f;
            Assert.Equal(1 - 2 / 15f, GameRun.Window<SettingWindow>().GetSlider("music_slider").value, 4);
            Assert.Equal(1 - 2 / 15f, AudioManager.s_MusicVolume, 4);
            Assert.Equal(0.25f, AudioManager.s_SoundVolume);
            // The record still holds the default 1 while the window is open; the restart below
            // shows the values are saved on closing.
            Assert.Equal(1f, RecordManager.GetFloatRecord("PlayerInfo", "MusicVolume", 1f));
            GameRun.Click("btn_close");
            GameRun.Wait(0.5f);
            Assert.Null(UIManager.GetUI<SettingWindow>());

            GameRun.Restart();
            GameRun.ToMap();
            GameRun.Click("btn_setting");
            GameRun.Wait(0.6f);
            Assert.Equal(1 - 2 / 15f, GameRun.Window<SettingWindow>().GetSlider("music_slider").value, 4);
            Assert.Equal(0.25f, GameRun.Window<SettingWindow>().GetSlider("sound_slider").value);
            bool quit = false;
            Action onQuit = () => quit = true;
            // The handler is removed right after the click so that it does not outlive this test.
            Engine.Quitting += onQuit;
            GameRun.Click("btn_exit");
            Engine.Quitting -= onQuit;
            Assert.True(quit);
        }
    }

    [Fact]
    public void ShopBar_ShowsValues_HealthComesBackOverTime()
    {
        using (new GameRun(1, start: false))
        {
            // Health 3 with its timer stamped 650 seconds ago: one 600-second interval has passed,
            // giving 4, and with 50 seconds into the next, 550 seconds (09 : 10) remain on the
            // countdown.
            GameRun.StartOnMap("PlayerInfo", "HealthPower", 3, "PlayerInfo", "HealthTime", Stamp() - 650, "player_item", "100", 25);
            Assert.Equal("4", Bar("txt_power_num"));
            Assert.Equal("25", Bar("txt_diamond_num"));
            Assert.StartsWith("09 : ", Bar("txt_time"));
            // Item 100 holds the diamonds; SetItem adds to the count, so 25 plus 5 reads 30.
            PlayerModel.GetInstence().SetItem(100, 5);
            Assert.Equal("30", Bar("txt_diamond_num"));

            // Moving the stored recovery time back lets the next update count one more interval,
            // which reaches the cap of 5, where the timer shows its full text.
            PlayerModel.hero.heal_rev_time -= 600;     // ten minutes pass on the wall clock
            GameRun.Wait(2);
            Assert.Equal("5", Bar("txt_power_num"));
            Assert.Equal("已满", Bar("txt_time"));
            GameRun.Click("btn_power_add");
            GameRun.Wait(0.5f);
            GameRun.Window<ShoppingWindow>();
        }
    }

    [Fact]
    public void Alerts_TextsCallbacksBuyOptionsAndTimedClose()
    {
        using (new GameRun())
        {
            GameRun.ToMap();
            string got = "";
            // The third argument is the close delay; the timed case below uses 2. The two
            // callbacks belong to ok and cancel.
            AlterManager.GetInstence().Alter("msg", "title", 0, () => got += "ok", () => got += "cancel");
            Assert.Equal("msg", GameRun.Text<AlterWindow>("txt_content"));
            Assert.Equal("title", GameRun.Text<AlterWindow>("txt_title"));
            GameRun.Click("btn_ok");
            Assert.Null(UIManager.GetUI<AlterWindow>());
            // A null title hides the title text.
            AlterManager.GetInstence().Alter("msg", null, 0, () => got += "ok", () => got += "cancel");
            Assert.False(GameRun.Active<AlterWindow>("txt_title"));
            GameRun.Click("btn_cancel");
            // The trailing numbers set the buy options: btn_buy_1 carries 9, which reaches the buy
            // callback, and its label reads 5 Lives.
            AlterManager.GetInstence().Alter("buy", null, 0, null, null, id => got += id, 0, 0, 8, 9);
            Assert.Equal("5 Lives", GameRun.Text<AlterWindow>("txt_buy_1"));
            GameRun.Click("btn_buy_1", "9");
            // The callbacks ran in click order: ok, then cancel, then the bought id 9.
            Assert.Equal("okcancel9", got);

            // A two-second timed close leaves the window open at 1.5 s and gone by 2.5 s.
            AlterManager.GetInstence().Alter("timed", null, 2);
            GameRun.Wait(1.5f);
            GameRun.Window<AlterWindow>();
            GameRun.Wait(1);
            Assert.Null(UIManager.GetUI<AlterWindow>());
        }
    }

    [Fact]
    public void Sound_MusicAndEffectsAtTheSetVolumes_MusicFadesDownAndUp()
    {
        using (new GameRun(1, start: false))
        {
            // The music starts below its set volume of 0.6 and rises to about 0.6 within three
            // seconds, while effects play at the set 0.4.
            GameRun.StartOnMap("PlayerInfo", "MusicVolume", 0.6f, "PlayerInfo", "SoundVolume", 0.4f);
            AudioSource music = Playing("mainMusic");
            Assert.True(music.loop);
            float v = music.volume;
            GameRun.Wait(3);
            Assert.True(music.volume > v);
            Assert.InRange(music.volume, 0.6f, 0.61f);
            GameRun.Click("btn_setting");
            Assert.Equal(0.4f, Playing("pop").volume);

            GameRun.Click("btn_close");
            GameRun.Wait(0.5f);
            // Starting a level fades the music below 0.3 within 1.2 s, and it then rises again.
            ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGameLevel(1);
            GameRun.Wait(1.2f);
            Assert.True(music.volume < 0.3f);
            GameRun.Wait(1);
            v = music.volume;
            GameRun.Wait(1);
            Assert.True(music.volume > v);
            PlayAudio.PlayOnBg("mainMusic1", true);     // stopping the music fades it out
            GameRun.Wait(2);
            // Switching to another clip fades the watched source down to 0 within two seconds.
            Assert.Equal(0f, music.volume);
        }
    }

    [Fact]
    public void Loading_ShowsEffectsProgressThenTheLevelOpens()
    {
        using (new GameRun())
        {
            GameRun.ToMap();
            GameRun.EnterLevel(1, loading: 0);
            LoadingWindow loading = null;
            List<float> seen = new List<float>();
            // Samples the progress bar in steps of 1/30 s, at most 90 of them (three seconds), and
            // stops once the game UI appears.
            for (int i = 0; i < 90 && UIManager.GetUI<GameUIWindow>() == null; i++)
            {
                // Keeps the last window seen, so that its slider can still be read after it
                // closes.
                loading = UIManager.GetUI<LoadingWindow>() ?? loading;
                if (UIManager.GetUI<LoadingWindow>() != null) seen.Add(loading.GetSlider("progressbar").value);
                GameRun.Wait(1 / 30f);
            }
            Assert.Null(UIManager.GetUI<LoadingWindow>());
            GameRun.Window<GameUIWindow>();
            Assert.Equal(1f, loading.GetSlider("progressbar").value);
            int n = PlayerModel.GetInstence().GetFx4config().Count;
            // Progress advances by 1/n per effect in the config, so the first nonzero sample is
            // 1/n; with n = 4 that is 0.25. At least n - 1 nonzero samples must be seen.
            Assert.Equal(1f / n, seen.First(p => p > 0), 4);
            Assert.True(seen.Count(p => p > 0) >= n - 1);

            bool done = false;                          // a loading shown as already complete closes and calls back
            LoadManager.GetInstance().ShowLoading(null, () => done = true, 0, 1);
            GameRun.Wait(3.5f);
            Assert.True(done);
            Assert.Null(UIManager.GetUI<LoadingWindow>());
        }
    }

    [Fact]
    public void Health_ComesBackByElapsedTimeUpToTheCap_AndSpendingStartsTheCountdown()
    {
        // Two absences: 1230 seconds, two 600-second intervals plus 30, and 60000 seconds, far
        // past the cap.
        foreach (int away in new[] { 2 * 600 + 30, 100 * 600 })
            using (new GameRun(1, start: false))
            {
                int then = Stamp() - away;
                RecordManager.SaveRecord("PlayerInfo", "HealthPower", 1);
                RecordManager.SaveRecord("PlayerInfo", "HealthTime", then);
                Program.Start();
                // From 1, two intervals give 3, and the stored time moves forward by exactly 1200
                // so that the 30 spare seconds count toward the next interval. Four or more
                // intervals would pass 5, so health stops at the cap and the time is stored as -1.
                bool capped = away > 600 * 4;
                Assert.Equal(capped ? 5 : 3, PlayerModel.GetInstence().GetHealthPower());
                Assert.Equal(capped ? -1 : then + 1200, RecordManager.GetIntRecord("PlayerInfo", "HealthTime"));
                if (!capped) continue;
                // Spending from full starts the countdown at the current stamp; a two-second
                // window allows for the clock moving.
                PlayerModel.GetInstence().ChangeHealthPower(-1);
                Assert.InRange(RecordManager.GetIntRecord("PlayerInfo", "HealthTime"), Stamp() - 2, Stamp());
                Assert.Equal(4, RecordManager.GetIntRecord("PlayerInfo", "HealthPower"));
            }
    }

    [Fact]
    public void NoHealth_StartAlertBuysHealthWithDiamonds_OrElseOpensTheShop()
    {
        using (new GameRun(1, start: false))
        {
            // The player has no health and 45 diamonds, with the timer just started.
            GameRun.StartOnMap("PlayerInfo", "HealthPower", 0, "PlayerInfo", "HealthTime", Stamp(), "player_item", "100", 45);
            GameRun.Click("Level_Item_btn_0", "1");
            GameRun.Wait(0.5f);
            GameRun.Click("btn_start");
            GameRun.Wait(1.1f);
            Assert.Equal("体力不足!", GameRun.Text<AlterWindow>("txt_content"));
            // Option 9 pays with diamonds, 45 - 40 leaving 5, and refills health to 5.
            GameRun.Click("btn_buy_1", "9");
            Assert.Equal(5, PlayerModel.GetInstence().GetHealthPower());
            Assert.Equal(5, PlayerModel.GetInstence().GetItem(100));

            // With health emptied again, option 8 opens the shop instead, leaves health at 0 and
            // starts no level.
            PlayerModel.GetInstence().ChangeHealthPower(-5);
            GameRun.Click("btn_start");
            GameRun.Click("btn_buy_0", "8");
            GameRun.Wait(0.5f);
            GameRun.Window<ShoppingWindow>();
            Assert.Equal(0, PlayerModel.GetInstence().GetHealthPower());
            Assert.Null(UIManager.GetUI<GameUIWindow>());
        }
    }

    [Fact]
    public void MapPopUps_FirstChargeUntilBought_ThenSignInOncePerDay()
    {
        foreach (bool signedToday in new[] { false, true })
            using (new GameRun(1, start: false))
            {
                // A first_charge value of 1 keeps the first-charge pop-up closed. A sign-in dated
                // today in the short date format keeps the sign-in pop-up closed too.
                RecordManager.SaveRecord("CustonInfo", "first_charge", 1);
                if (signedToday) RecordManager.SaveRecord("PlayerInfo", "last_signday_string", DateTime.Now.ToString("d"));
                GameRun.StartOnMap();
                Assert.Null(UIManager.GetUI<FirstChargeWindow>());
                Assert.Equal(!signedToday, UIManager.GetUI<SignInWindow>() != null);
            }
    }

    [Fact]
    public void LevelInfo_ReadsTargetsLimitsStarsAndMap()
    {
        using (new GameRun(1, start: false))
        {
            PlayerModel p = PlayerModel.GetInstence();
            Assert.Equal(new Dictionary<int, int> { { 10000, 6 } }, p.GetTarget(1));
            Assert.Equal(new Dictionary<int, int> { { 30000, 3 }, { 30001, 3 } }, p.GetTarget(2));
            Assert.Equal(new Dictionary<int, int> { { 30050, 2 } }, p.GetTarget(3));
            LevelInfo one = p.GetLevelInfo(1), five = p.GetLevelInfo(5);
            Assert.Equal(LIMIT.MOVE, one.m_limit);
            Assert.Equal(10, one.m_limitValue);
            Assert.Equal(new[] { 40, 80, 150 }, one.m_starsThreshold);
            Assert.Equal(LIMIT.TIME, five.m_limit);
            Assert.Equal(60, five.m_limitValue);
            // StringToArray turns the map string into a grid of m_rows by m_colums; for level 1
            // that is 6 by 6, so [5, 5] is the last cell.
            int[,] map = LevelInfo.StringToArray(one.m_mapInfo, one.m_rows, one.m_colums);
            Assert.Equal(new[] { 6, 6, 10001, 10003, 10002 }, new[] { one.m_rows, one.m_colums, map[0, 0], map[3, 1], map[5, 5] });
        }
    }

    [Fact]
    public void Alert_TimedCloseSparesALaterAlertInTheSameWindow()
    {
        using (new GameRun())
        {
            GameRun.ToMap();
            // A one-second timed alert is closed by hand and a second alert opens in the same
            // window. At 1.5 s the first alert's timer has passed, and the second alert must still
            // be shown.
            AlterManager.GetInstence().Alter("first", null, 1);
            GameRun.Click("btn_ok");
            AlterManager.GetInstence().Alter("second");
            GameRun.Wait(1.5f);
            Assert.Equal("second", GameRun.Text<AlterWindow>("txt_content"));
        }
    }
}
