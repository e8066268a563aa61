using System;
using HitBall;
using Xunit;

// Helpers for the shop and reward tests: a player set up through the prefs, and on-screen checks.
public abstract class ShopGameTest : GameTest
{
    protected const string SHOP = "Window/ShopWinUI/";

    // Restarts as a player of this level past the tutorial and signed in today, with extra prefs
    // (key, value: int, bool or string).
    protected void Player(int level, params object[] kv)
    {
        GameData.SetInt("level", level);
        for (int g = 1; g <= 4; g++)
        {
            GameData.SetBool("guide_" + g, true);
        }
        GameData.SetString("sign_day", Day(0));
        for (int i = 0; i < kv.Length; i += 2)
        {
            string k = (string)kv[i];
            if (kv[i + 1] is int n) GameData.SetInt(k, n);
            else if (kv[i + 1] is bool b) GameData.SetBool(k, b);
            else GameData.SetString(k, (string)kv[i + 1]);
        }
        Restart();
    }

    protected static string Day(int offset)
    {
        return DateTime.Today.AddDays(offset).ToString("yyyyMMdd");
    }

    protected static void Play(params string[] commands)
    {
        Assert.DoesNotContain("error:", Do(commands));
    }

    protected static bool On(string path)
    {
        try
        {
            GameHost.FindUI(path);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    protected static string Text(string path)
    {
        return GameHost.FindUI(path).text;
    }

    protected static ulong Gold { get { return ulong.Parse(PlayerData.me.gold.ToString()); } }
    protected static ulong Diamond { get { return ulong.Parse(PlayerData.me.diamond.ToString()); } }

    // Seeds the engine's random so that its next Range(0, 100) roll falls in [lo, hi).
    protected static void SeedRoll(float lo, float hi)
    {
        for (int s = 0; ; s++)
        {
            UnityEngine.Random.InitState(s);
            float r = UnityEngine.Random.Range(0f, 100f);
            if (r >= lo && r < hi)
            {
                UnityEngine.Random.InitState(s);
                return;
            }
        }
    }
}

public class ShopTests : ShopGameTest
{
    [Fact]
    public void ShopBuysTankWithGold()
    {
        Play("click Main/MainUI/btnShop", "wait 1", "click " + SHOP + "tanks/list/ShopTankRow#0/btnGold");
        Assert.Equal(1, PlayerData.me.GetTankByPlaneId(3).tankId);
        Assert.Equal("110", Text(SHOP + "tanks/list/ShopTankRow#0/btnGold"));
        Assert.Contains(GameStrings.BuySuccess, Show());
    }

    [Fact]
    public void ShopRemembersTab()
    {
        Play("click Main/MainUI/btnShop", "click " + SHOP + "tabItems", "click " + SHOP + "btnBack", "wait 1");
        Restart();
        Play("click Main/MainUI/btnShop");
        Assert.True(On(SHOP + "items/list") && !On(SHOP + "tanks/list"));
    }

    // Free gold (tanks tab) and free diamonds (items tab) by video, three times a day, then the panel hides.
    [Theory]
    [InlineData(0, "tanks", "x2.4K")]
    [InlineData(1, "items", "x12")]
    public void FreeRewardThreeTimesADay(int tab, string panel, string amount)
    {
        Player(1, "ShopWin_opt", tab);
        ulong gold = Gold, diamond = Diamond;
        Play("click Main/MainUI/btnShop", "wait 1");
        for (int i = 0; i < 3; i++)
        {
            Play("click " + SHOP + panel + "/free/btnPlay", "wait 2");
            Assert.Equal(amount, Text("Window/CongratulationWinUI/amount"));
            Play("click Window/CongratulationWinUI/btnOK", "wait 3");
        }
        Assert.False(On(SHOP + panel + "/free"));
        if (tab == 0)
        {
            Assert.InRange(Gold - gold, 3 * 2400ul, 3 * 2400ul + 200);
        }
        else
        {
            Assert.Equal(diamond + 36, Diamond);
        }
    }

    // The price buff lowers tank prices, each gold purchase raises that tank's next price by 10%,
    // the income buff raises the income rate; the next buff levels are then offered.
    [Fact]
    public void ShopBuffsSetPriceAndIncome()
    {
        Player(1, "gold", "10000");
        string row = SHOP + "items/list/ShopItemRow#";
        Play("click Main/MainUI/btnShop", "click " + SHOP + "tabItems", "click " + row + "0/btnGold", "click " + row + "1/btnGold");
        Assert.Equal(1.1f, PlayerData.me.rateShouYi, 3);
        Assert.Equal("20K", Text(row + "0/btnGold"));
        Assert.Equal("30K", Text(row + "1/btnGold"));
        Play("click " + SHOP + "tabTanks");
        Assert.Equal("95", Text(SHOP + "tanks/list/ShopTankRow#0/btnGold"));
        Play("click " + SHOP + "tanks/list/ShopTankRow#0/btnGold");
        Assert.Equal("104", Text(SHOP + "tanks/list/ShopTankRow#0/btnGold"));
    }

    // The items tab's seventh row, the speed card, is out of view until the list scrolls to it.
    [Fact]
    public void ShopSpeedCardAfterScroll()
    {
        Player(6);
        Play("click Main/MainUI/btnShop", "click " + SHOP + "tabItems", "scroll " + SHOP + "items/list 6", "click " + SHOP + "items/list/ShopItemRow#5/btnDiamond");
        Assert.Equal(40ul, Diamond);
        Assert.Contains("生产率 200%", Show());
    }

    [Fact]
    public void FreeTankByVideoOncePerDay()
    {
        Player(1, "unlock_tank", 3, "planes", "3,2");
        Play("click Main/MainUI/btnShop", "wait 1", "click " + SHOP + "tanks/list/ShopTankRow#1/btnPlay", "wait 2");
        PlayerTank t = PlayerData.me.GetTankByPlaneId(3);
        Assert.Equal((2, TankState.GoldBoxed), (t.tankId, t.state));
        Assert.True(PlayerFreeTank.inst.isLocked());
        Assert.False(On(SHOP + "tanks/list/ShopTankRow#1/btnPlay"));
    }

    [Fact]
    public void TimeItemShopSellsGoldForDiamonds()
    {
        Player(6);
        ulong gold = Gold;
        Play("click Main/MainUI/btnsRightTop/btnTime", "wait 1", "click Window/ShopTimeItemWinUI/list/ShopItemRow#0/btnDiamond");
        Assert.Equal(30ul, Diamond);
        Assert.InRange(Gold - gold, 115200ul, 115300ul);
        Assert.Equal("x115.2K", Text("Window/CongratulationWinUI/amount"));
    }

    // The right-top buttons by level: the lottery from level 5, the time-item shop from level 6.
    [Theory]
    [InlineData(1, false, false)]
    [InlineData(5, false, true)]
    [InlineData(6, true, true)]
    public void RightTopButtonsByLevel(int level, bool time, bool lottery)
    {
        Player(level);
        Assert.Equal(time, On("Main/MainUI/btnsRightTop/btnTime"));
        Assert.Equal(lottery, On("Main/MainUI/btnsRightTop/btnChoujiang"));
        Assert.True(On("Main/MainUI/btnsRightTop/btnSign"));
    }
}
