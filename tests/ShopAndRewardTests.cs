/*
 * Drives the shop, gift packs, item pop-ups, sign-in, the dragon egg and reward ads through clicks
 * on a started run, and calls the PlayerModel rules for buying, loot and daily counters directly.
 * Run builds an unstarted GameRun, seeds the given records through StartOnMap and returns the run
 * to a using block. Texts collects same-named texts under a window's parent object in hierarchy
 * order, Icon reads a sprite name, and Shown looks for an active root object such as a dragon
 * model.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop, gift packages, item pop-ups, sign-in, the dragon egg and reward ads, and their rules.</summary>
public class ShopAndRewardTests
{
    static PlayerModel P { get { return PlayerModel.GetInstence(); } }

    // A fresh player on the map, its records set up first
    static GameRun Run(int seed = 1, params object[] records)
    {
        // The false flag keeps the game from starting, so StartOnMap can save the records before
        // it starts.
        GameRun r = new GameRun(seed, false);
        GameRun.StartOnMap(records);
        return r;
    }

    static string[] Texts<T>(string parent, string name) where T : UIWindowBase
    {
        // Only active Text components are returned, in hierarchy order, and the row asserts depend
        // on that order.
        return GameRun.Window<T>().GetGameObject(parent).GetComponentsInChildren<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();
    }

    static string Icon<T>(string name) where T : UIWindowBase
    {
        return GameRun.Window<T>().GetImage(name).sprite.name;
    }

    static bool Shown(string name)
    {
        // Only root objects are searched, so a model nested under another object is not found.
        return Engine.Roots.Any(g => g.name == name && g.activeInHierarchy);
    }

    [Fact]
    public void Shop_TabRowsDiamondBuyCashRowRating()
    {
        using (Run())
        {
            GameRun.Click("btn_shop");
            Assert.Equal(new[] { "60 Diamonds", "330 Diamonds", "1 Life", "5 Lives", "Hammer", "Row Bomb", "Column Bomb", "Magic", "Paint", "Shuffle" },
                Texts<ShoppingWindow>("lay_items", "txt_name"));
            // Rating grants 100 diamonds and hides its button.
            GameRun.Click("btn_pingjia");
            Assert.Equal(100, P.GetDiamond());
            Assert.False(GameRun.Active<ShoppingWindow>("btn_pingjia"));
            // Item 11 costs 30 diamonds, 100 down to 70, for three of item 301, then pops up that
            // item's icon.
            GameRun.Click("btn_buy", "11");
            Assert.Equal(70, P.GetDiamond());
            Assert.Equal(3, P.GetItem(301));
            Assert.Equal("icon_tool_301", Icon<PopGoodsWindow>("img_icon"));
            // Item 1 is a money purchase; with no payment, confirming leaves the diamonds at 70.
            GameRun.Click("btn_buy", "1");
            GameRun.Click("btn_ok");
            Assert.Equal(70, P.GetDiamond());
            GameRun.Click("btn_langua");
            Assert.Equal(new[] { "20", "80", "10" }, Texts<ShoppingWindow>("lay_items", "txt_cost"));
        }
    }

    [Fact]
    public void GiftPackages_ItemsPriceBuyUnpaid()
    {
        using (Run())
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenFirstChargeWindow();
            Assert.Equal(new[] { "60", "2", "2", "5" }, Texts<FirstChargeWindow>("lay_normal_items", "txt_shop_num"));
            Assert.Equal("$30", GameRun.Text<FirstChargeWindow>("txt_luxury"));
            // The pack asks for confirmation. With no test payment set, confirming grants nothing.
            GameRun.Click("btn_luxury", "7");
            Assert.Equal("您确定支付吗?", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_ok");
            GameRun.Click("btn_close");
            GameRun.Wait(1);
            GameRun.Click("btn_super_gift");
            Assert.Equal("Super Pack", GameRun.Text<LimitedTimeWindow>("txt_title"));
            Assert.Equal("68", GameRun.Text<LimitedTimeWindow>("txt_buy_num"));
            Assert.Equal(new[] { "+ 500", "+ 5", "+ 5", "+             " }, Texts<LimitedTimeWindow>("lay_icons", "txt_icon_num"));
            GameRun.Click("btn_buy");
            GameRun.Click("btn_ok");
            Assert.Equal(0, P.GetDiamond());
            // Record 47 stays 0 when the pack is unpaid, so its map button stays.
            Assert.Equal(0, P.LoadInfo("47"));
            Assert.True(GameRun.Active<LevelWindow>("btn_super_gift"));
        }
    }

    [Fact]
    public void ItemPopups_IconCountDragonModelClose()
    {
        using (Run())
        {
            // The arguments are item id, count and seconds shown; a one-second pop-up is gone by
            // 1.5 s.
            AlterManager.GetInstence().PopGoodsNobg("301", 3, 1);
            Assert.Equal("3", GameRun.Text<PopGoodsNobgWindow>("txt_num"));
            Assert.Equal("icon_tool_301", Icon<PopGoodsNobgWindow>("img_icon"));
            GameRun.Wait(1.5f);
            Assert.Null(UIManager.GetUI<PopGoodsNobgWindow>());
            AlterManager.GetInstence().PopGoodsNobg("301", 3, 2);
            GameRun.Click("btn_img_bg");                // closed by a tap before its time: its timer goes with it
            GameRun.Wait(0.5f);
            // This five-second pop-up opens after the tapped one, so at 2.5 s it has outlived the
            // old two-second timer and still shows count 1. It is gone by 6 s.
            AlterManager.GetInstence().PopGoodsNobg("301", 1, 5);
            GameRun.Wait(2);
            Assert.Equal("1", GameRun.Text<PopGoodsNobgWindow>("txt_num"));
            GameRun.Wait(3.5f);
            Assert.Null(UIManager.GetUI<PopGoodsNobgWindow>());
            // Item 202 shows dragon model Dragon_10001 in place of an icon, and both go when its
            // two seconds end.
            AlterManager.GetInstence().PopGoods("202", 1, 2);
            GameRun.Wait(0.1f);
            Assert.False(GameRun.Active<PopGoodsWindow>("img_icon"));
            Assert.True(Shown("Dragon_10001"));
            GameRun.Wait(2);
            Assert.Null(UIManager.GetUI<PopGoodsWindow>());
            Assert.False(Shown("Dragon_10001"));
            AlterManager.GetInstence().PopGoods("100", 20, 3);
            Assert.Equal("20", GameRun.Text<PopGoodsWindow>("txt_num"));
            // With three seconds to run, the first tap leaves the window open; a tap after 1.5 s
            // closes it.
            GameRun.Click("btn_img_bg");
            Assert.NotNull(UIManager.GetUI<PopGoodsWindow>());
            GameRun.Wait(1.5f);
            GameRun.Click("btn_img_bg");
            Assert.Null(UIManager.GetUI<PopGoodsWindow>());
        }
    }

    [Fact]
    public void SignIn_DayItemGivenRedPointClears()
    {
        using (Run())
        {
            Assert.True(GameRun.Active<LevelWindow>("img_newSign"));
            Assert.Equal("第1天", GameRun.Text<SignInWindow>("txt_day"));
            // Day 1 gives 10 diamonds and pops up the count, then clears the red point and the
            // sign button.
            GameRun.Click("btn_signin");
            Assert.Equal(10, P.GetDiamond());
            Assert.Equal("10", GameRun.Text<PopGoodsNobgWindow>("txt_num"));
            Assert.False(GameRun.Active<LevelWindow>("img_newSign"));
            Assert.False(GameRun.Active<SignInWindow>("btn_signin"));
        }
    }

    [Fact]
    public void DragonEgg_OpenCostsSoulFirstIs201AdOpenCountsDown()
    {
        using (Run())
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenDragonEggWindow();
            GameRun.Click("btn_egg");
            Assert.Equal("Not enough DragonSoul", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_ok");
            // SetDragonSoul adds to the soul. The open costs 10, leaving 12 - 10 = 2, and yields
            // dragon 10000 at level 1.
            P.SetDragonSoul(12);
            GameRun.Click("btn_egg");
            Assert.Equal(2, P.GetDragonSoul());
            Assert.Equal(1, P.GetDragonLV(10000));
            GameRun.Wait(1.1f);
            Assert.True(Shown("Dragon_10000"));
            // After the egg's eight-second show, the ad open starts a 14400-second (four-hour)
            // wait, which reads 03:59:5x a second later.
            GameRun.Wait(8);
            GameRun.Click("btn_adOpenEgg");
            Assert.InRange(P.GeteveryDayFreeEggTime(), 14398, 14400);
            GameRun.Wait(1);
            Assert.StartsWith("03:59:5", GameRun.Text<DragonEggWindow>("txt_adOpenEggTime"));
        }
    }

    [Fact]
    public void RewardAds_RewardsCooldownsDailyCounts()
    {
        using (Run())
        {
            // An ad gives 10 diamonds and lowers the daily count to 4. A second click during the
            // cooldown gives nothing.
            GameRun.Click("btn_ad");
            Assert.Equal(10, P.GetDiamond());
            Assert.Equal("icon_diamond", GameRun.Window<PopGoodsNobgWindow>().GetImage("img_icon").sprite.name);
            Assert.Equal("4", GameRun.Text<LevelWindow>("adNum"));
            GameRun.Wait(1);
            Assert.True(GameRun.Active<LevelWindow>("CD"));
            GameRun.Click("btn_ad");
            Assert.Equal(10, P.GetDiamond());
            // The life ad gives 2 health, 5 to 7, and a second click within its cooldown gives
            // nothing.
            GameRun.Click("btn_adGetLife");
            Assert.Equal(7, P.GetHealthPower());
            GameRun.Click("btn_adGetLife");
            Assert.Equal(7, P.GetHealthPower());
            GameRun.Wait(1);
            Assert.True(GameRun.Active<LevelWindow>("CD_getLife"));
            GameRun.Click("btn_Hallowmas");
            GameRun.Click("btn_AD");
            Assert.Equal("1", GameRun.Text<HallowmasWindow>("txt_pumpkin"));
            GameRun.Click("btn_close");
            // Taking the ad offer on the level's start sets WatchAdsEnterStage.
            GameRun.Click("Level_Item_btn_0", "1");
            GameRun.Click("btn_start");
            GameRun.Wait(1.5f);
            GameRun.Click("btn_AD_Get");
            GameRun.Wait(1.5f);
            Assert.True(PlayerModel.hero.WatchAdsEnterStage);
        }
    }

    [Fact]
    public void BuyItem_PaysWithDiamondsOrCancels()
    {
        using (Run())
        {
            string got = null, cancelled = null;
            // With 50 diamonds item 11 costs 30, leaving 20. Item 12 is then refused: the cancel
            // callback runs and nothing is spent.
            P.SetItem(100, 50);
            P.BuyItem("11", id => got = id, e => cancelled = "x");
            Assert.Equal("11", got);
            Assert.Equal(20, P.GetDiamond());
            Assert.Equal(3, P.GetItem(301));
            P.BuyItem("12", id => got = id, e => cancelled = "x");
            Assert.Equal("x", cancelled);
            Assert.Equal(20, P.GetDiamond());
            Assert.Equal(0, P.GetItem(302));
        }
    }

    [Fact]
    public void Buy_PaidGivesItemsUntilLimitThenHidesAndRefuses()
    {
        using (Run())
        {
            // With m_testPaid set, payments count as done, so the new-guide pack grants 100
            // diamonds, three of 302 and 5 health (to 10) and records first_charge.
            AndroidPay.Instance.m_testPaid = true;
            GameRun.Click("btn_new_guide");
            GameRun.Click("btn_buy");
            GameRun.Click("btn_ok");
            Assert.Equal(100, P.GetDiamond());
            Assert.Equal(3, P.GetItem(302));
            Assert.Equal(10, P.GetHealthPower());
            Assert.Equal(1, P.LoadInfo("first_charge"));
            Assert.False(GameRun.Active<LevelWindow>("btn_new_guide"));
            GameRun.Wait(0.6f);
            Assert.Equal("icon_diamond", Icon<PopGoodsNobgWindow>("img_icon"));
            InputUIOnClickEvent e = new InputUIOnClickEvent { m_pram = "41" };
            // Pack 41 is already recorded as 1, so Buy shows the third argument's text in place of
            // a confirmation.
            ApplicationStatusManager.GetStatus<MainMenuStatus>().Buy(e, "ok?", "owned");
            Assert.Equal("owned", GameRun.Text<AlterWindow>("txt_content"));
            Assert.Equal(1, P.LoadInfo("41"));
            e.m_pram = "2";
            // Item 2 is bought twice, paid, for 330 diamonds each: 100 + 660 = 760.
            for (int i = 0; i < 2; i++)
            {
                ApplicationStatusManager.GetStatus<MainMenuStatus>().Buy(e, "ok?", "owned");
                GameRun.Click("btn_ok");
            }
            Assert.Equal(760, P.GetDiamond());
        }
    }

    [Fact]
    public void ChoseItemLoot_First201ThenTableRerollingOwnedDragons()
    {
        using (Run(7))
        {
            // Nine soul is short of the 10 the first draw needs, so the draw returns -1. Adding
            // one more makes 10, which buys item 201 and leaves 0.
            P.SetDragonSoul(9);
            Assert.Equal(-1, P.ChoseItemLoot(false).item_id);
            P.SetDragonSoul(1);
            PlayerModel.item_info i = P.ChoseItemLoot(false);
            Assert.Equal(201, i.item_id);
            Assert.Equal(0, P.GetDragonSoul());
            Assert.Equal(1, P.GetDragonLV(10000));
            Assert.Equal(-1, P.ChoseItemLoot(false).item_id);
            Assert.Equal(25, P.ChoseItemLoot(true).need_soul);
            P.AddDragon(10001);
            P.SetDragonSoul(2500);
            // 2500 soul pays for exactly 100 draws at 25 each, ending at 0. Owning dragon 10001
            // keeps item 202 out of the results.
            int[] ids = Enumerable.Range(0, 100).Select(n => P.ChoseItemLoot(false).item_id).ToArray();
            Assert.Equal(0, P.GetDragonSoul());
            Assert.DoesNotContain(202, ids);
            Assert.Contains(203, ids);
            Assert.Contains(100, ids);
        }
    }

    [Fact]
    public void SignIn_OncePerDayAndDay28WrapsToDay1()
    {
        // A last_signday of 27 makes this day 28. Signing gives 100 diamonds and wraps the counter
        // to 0, so once the signed-day string is changed, the next sign-in is day 1 again and
        // gives 10.
        using (Run(1, "PlayerInfo", "last_signday", 27))
        {
            Assert.Equal("第28天", GameRun.Text<SignInWindow>("txt_day"));
            GameRun.Click("btn_signin");
            Assert.Equal(100, P.GetDiamond());
            Assert.Equal(0, P.GetSignDay());
            Assert.False(P.GetCanSign());
            PlayerModel.hero.last_signday_string = "yesterday";
            GameRun.Click("btn_close");
            GameRun.Click("btn_sign");
            GameRun.Click("btn_signin");
            Assert.Equal(110, P.GetDiamond());
            Assert.Equal("第1天", GameRun.Text<SignInWindow>("txt_day"));
        }
    }

    [Fact]
    public void Ads_CooldownAndDailyCountGateTheReward()
    {
        // Today's record with 1 left allows one more diamond ad. After its cooldown is moved back
        // 301 s, a click still gives nothing and the count reads 0.
        using (Run(1, "PlayerInfo", "ADHealthPowerDay", DateTime.Now.ToString("d"), "PlayerInfo", "ADHealthPowerDayRem", 1))
        {
            GameRun.Click("btn_ad");
            Assert.Equal(10, P.GetDiamond());
            PlayerModel.hero.ADPlayCD -= 301;
            GameRun.Click("btn_ad");
            Assert.Equal(10, P.GetDiamond());
            Assert.Equal("0", GameRun.Text<LevelWindow>("adNum"));
            GameRun.Click("btn_adGetLife");
            Assert.Equal(7, P.GetHealthPower());
            // Moving the life-ad time back 601 s lets a second ad give 2 more health.
            PlayerModel.hero.last_exADGetLifeTime -= 601;
            GameRun.Click("btn_adGetLife");
            Assert.Equal(9, P.GetHealthPower());
            ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenDragonEggWindow();
            // Clearing the free-egg time allows the ad open. Moving the new time back 100 s leaves
            // about 14300 seconds.
            PlayerModel.hero.last_everyDayFreeEgg = 0;
            GameRun.Click("btn_adOpenEgg");
            Assert.Equal(1, P.GetDragonLV(10000));
            GameRun.Wait(8);
            PlayerModel.hero.last_everyDayFreeEgg -= 100;
            GameRun.Click("btn_adOpenEgg");
            Assert.InRange(P.GeteveryDayFreeEggTime(), 14290, 14300);
        }
    }

    [Fact]
    public void Rating_GivesDiamondsOnceAcrossRestarts()
    {
        // The rating reward survives a restart: the button stays hidden and the diamonds stay at
        // 100.
        using (Run())
        {
            GameRun.Click("btn_shop");
            GameRun.Click("btn_pingjia");
            GameRun.Restart();
            GameRun.ToMap();
            GameRun.Click("btn_shop");
            Assert.False(GameRun.Active<ShoppingWindow>("btn_pingjia"));
            Assert.Equal(100, P.GetDiamond());
        }
    }
}
