// Main screen jobs (start, income, merge, move/swap, sell, quick-buy, gift boxes, offline
// reward) and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HitBall;
using Xunit;

/// <summary>
/// Each test gets a fresh game on its own temp prefs file from GameTest. It drives the game with
/// typed commands such as click, drag and wait, then checks the printed UI tree, the player data
/// and the grid string.
/// </summary>
public class MainScreenTests : GameTest
{
    /// <summary>
    /// Cells are numbered from 0, so plane p is "TankCell#" + (p - 1). For example, plane 3 is
    /// TankCell#2.
    /// </summary>
    const string Cell = "Main/MainUI/place/tanks/TankCell#";

    /// <summary>
    /// The player's numbers are compared as plain ulongs by parsing their ToString. ulong.Parse
    /// throws if that text is not a non-negative integer.
    /// </summary>
    static ulong Gold { get { return ulong.Parse(PlayerData.me.gold.ToString()); } }
    static ulong Diamond { get { return ulong.Parse(PlayerData.me.diamond.ToString()); } }

    // The grid by plane: tank id ("0" empty), ":1"/":2" for a boxed one.
    static string Grid()
    {
        // The entry count follows planeCount, so the string grows after a level-up (six entries at
        // level 2 in the merge test). A plane holding tank 2 in state 1 reads "2:1".
        var list = new List<string>();
        for (int p = 1; p <= PlayerData.me.planeCount; p++)
        {
            PlayerTank t = PlayerData.me.GetTankByPlaneId(p);
            list.Add(t == null ? "0" : t.tankId + (t.state == TankState.Normal ? "" : ":" + (int)t.state));
        }
        return string.Join(",", list);
    }

    // Saves a grid ("id:state:seconds" per plane) and the best tank, then starts the game again.
    void Setup(string planes, int unlockTank = 1)
    {
        // The values are written to prefs before Restart, which saves them and starts a new run
        // that loads them. Entries in the planes string can be "id" or "id:state:seconds", as in
        // "1,1:1:10".
        GameData.SetString("planes", planes);
        GameData.SetInt("unlock_tank", unlockTank);
        Restart();
    }

    /// <summary>
    /// This takes effect only at the next Restart. With guides 1 to 4 marked done, the offline
    /// reward window is allowed to open.
    /// </summary>
    static void GuidesDone()
    {
        for (int i = 1; i <= 4; i++)
        {
            GameData.SetBool("guide_" + i, true);
        }
    }

    /// <summary>
    /// The drag starts from the tank label inside the cell of fromPlane. "to" is a full UI path,
    /// either another cell's tank or the sell button.
    /// </summary>
    static string Drag(int fromPlane, string to)
    {
        return Do("drag " + Cell + (fromPlane - 1) + "/tank " + to);
    }

    static string ToPlane(int plane)
    {
        return Cell + (plane - 1) + "/tank";
    }

    /// <summary>
    /// A fresh start has 500 gold, 50 diamonds, level 1 with 0/3 exp, and two tank 1s on planes 1
    /// and 2 of four. Together they pay 4 gold per second, so each pays 2.
    /// </summary>
    [Fact]
    public void StartShowsPlayerStateGridAndButtons()
    {
        string s = Show();
        Assert.Matches("coin \\[label\\] \"500\"[\\s\\S]*diam \\[label\\] \"50\"", s);
        Assert.Matches("txt \\[text\\] \"1\"\\s+exp \\[progress\\] 0/3", s);
        Assert.Contains("shouru [label] \"4/秒\"", s);
        Assert.Equal(2, Regex.Matches(s, "tank \\[label\\] icon=tank_01").Count);
        Assert.Contains("buyTank [button] \"100\" icon=tank_01", s);
        Assert.Contains("btnStart [button] \"第1关\"", s);
        Assert.Contains("music: bgm", s);
        Assert.Equal("1,1,0,0", Grid());
    }

    [Fact]
    public void TanksEarnGoldAndStateSurvivesRestart()
    {
        // The quick-buy fills the first empty plane (plane 3). Three tanks pay 6/s, so 10 s gives
        // about 60; the 54-66 range absorbs timing slack. The new price of 110 is 100 x 1.1 after
        // one purchase.
        Do("click Main/MainUI/buyTank");
        ulong g0 = Gold;
        Do("wait 10");
        Assert.InRange(Gold - g0, 54ul, 66ul);
        Assert.Contains("num [text] \"+2\"", Show());
        ulong g1 = Gold;
        Restart();
        Assert.Equal(g1, Gold);
        Assert.Equal("1,1,1,0", Grid());
        Assert.Contains("buyTank [button] \"110\"", Show());
    }

    [Fact]
    public void MergeOpensNewTankWinThenLevelsUp()
    {
        // Two tank 1s merge into a tank 2 on the target plane. Because tank 2 is new, unlockTankId
        // becomes 2 and the new-tank window offers 7 diamonds, so 50 + 7 = 57 after OK.
        Drag(1, ToPlane(2));
        Do("wait 1");
        Assert.Equal("0,2,0,0", Grid());
        Assert.Equal(2, PlayerData.me.unlockTankId);
        Assert.Matches("NewTankWinUI \\[com\\] \\{haveDiam=1/2\\}[\\s\\S]*diam \\[label\\] \"x7\"", Show());
        Do("click Window/NewTankWinUI/btnOK", "wait 2");
        Assert.Equal(57ul, Diamond);
        Assert.DoesNotContain("NewTankWinUI", Show());

        // Each buy fills the lowest empty plane, first 1 and then 3. Merging these two tank 1s
        // gives the third exp point, so the player reaches level 2 with 1 exp left. The grid then
        // has six planes and diamonds go from 57 to 67. The gold row pays 500, and the range
        // allows for income during the wait.
        Do("click Main/MainUI/buyTank", "click Main/MainUI/buyTank");
        Assert.Equal("1,2,1,0", Grid());
        ulong g = Gold;
        Drag(1, ToPlane(3));
        Do("wait 1");
        Assert.Equal(2, PlayerData.me.level);
        Assert.Equal(1, PlayerData.me.exp);
        Assert.Equal("0,2,2,0,0,0", Grid());
        Assert.Equal(67ul, Diamond);
        Assert.InRange(Gold - g, 500ul, 520ul);
        string s = Show();
        Assert.Matches("type=0/3\\}\\s+plane \\[label\\] \"停机位 \\+2\"\\s+LevelUpRow#1 \\[com\\] \\{type=1/3\\}\\s+gold \\[label\\] \"500\"", s);
        Assert.Contains("TankCell#5", s);
        Do("click Window/LevelUpWinUI/btnOK", "wait 1");
        Assert.DoesNotContain("LevelUpWinUI", Show());
    }

    [Fact]
    public void TankMovesToEmptySlotOrSwaps()
    {
        // Different tank ids swap places. A drag onto an empty plane (plane 4) moves the tank and
        // leaves plane 2 empty.
        Setup("1,2");
        Drag(1, ToPlane(2));
        Do("wait 1");
        Assert.Equal("2,1,0,0", Grid());
        Drag(2, ToPlane(4));
        Do("wait 1");
        Assert.Equal("2,0,0,1", Grid());
        Assert.Matches("TankCell#3 \\[com\\]\\s+shadow \\[image\\]\\s+tank \\[label\\] icon=tank_01", Show());
    }

    [Fact]
    public void SellingTheBestTankAsksFirst()
    {
        // Both tanks are tank 1, which is also the best unlocked tank, so the drag opens the sell
        // window instead of selling. Cancel leaves the grid as it was. OK sells for 50, half the
        // 100 price, and the range allows a little income.
        Drag(1, "Main/MainUI/sell");
        Assert.Contains("level [text] \"Lv.1\"", Show());
        Do("click Window/SellTankWinUI/btnCancel", "wait 1");
        Assert.Equal("1,1,0,0", Grid());
        ulong g = Gold;
        Drag(1, "Main/MainUI/sell");
        Do("click Window/SellTankWinUI/btnOK");
        Assert.Equal("0,1,0,0", Grid());
        Assert.Contains("num [text] \"+50\"", Show());
        Assert.InRange(Gold - g, 50ul, 54ul);
    }

    [Fact]
    public void QuickBuyLandsTankAndIsDisabledWithoutGold()
    {
        // The buy costs 100, so gold falls to about 400. DelGold leaves 50, which is below the
        // next price of 110. After a frame the button shows as disabled, and a click on it is
        // refused without changing the grid.
        Do("click Main/MainUI/buyTank");
        Assert.Equal("1,1,1,0", Grid());
        Assert.InRange(Gold, 400ul, 404ul);
        PlayerData.me.DelGold(Gold - 50);
        Do("wait 0.1");
        Assert.Contains("buyTank [button] \"110\" icon=tank_01 disabled", Show());
        Assert.Contains("cannot be touched", Do("click Main/MainUI/buyTank"));
        Assert.Equal("1,1,1,0", Grid());
    }

    [Fact]
    public void GiftBoxAppearsAndOpensOnClickOrTimer()
    {
        // Seed 7 makes box drops repeatable. The first box (state 1) lands on plane 3, the first
        // empty one, and a click on its box opens it into a normal tank 1. The second box lands on
        // plane 4 and is still closed 5 s after it is first seen. It opens by itself within 11 s.
        UnityEngine.Random.InitState(7);
        int plane = 0;
        for (int i = 0; i < 80 && plane == 0; i++)
        {
            Do("wait 1");
            plane = Grid().Split(',').ToList().FindIndex(x => x == "1:1") + 1;
        }
        Assert.Equal(3, plane);
        Assert.Contains("box [label] icon=tank_box_02", Show());
        Do("click " + Cell + "2/box");
        Assert.Equal("1,1,1,0", Grid());

        for (int i = 0; i < 80 && Grid() != "1,1,1,1:1"; i++)
        {
            Do("wait 1");
        }
        Assert.Equal("1,1,1,1:1", Grid());
        Do("wait 5");
        Assert.Equal("1,1,1,1:1", Grid());
        Do("wait 6");
        Assert.Equal("1,1,1,1", Grid());
    }

    [Fact]
    public void LongAbsenceOpensOfflineRewardAndVideoTriplesIt()
    {
        GuidesDone();
        // online_time stores DateTime ticks, so this is a last-seen time 1800 s ago. GuidesDone is
        // needed because a running guide keeps the window closed.
        GameData.SetString("online_time", DateTime.Now.AddSeconds(-1800).Ticks.ToString());
        Restart();
        Do("wait 0.5");
        string s = Show();
        // 4 gold/s for 1790 s (the first 10 s are not paid).
        Assert.Matches("OfflineRewardWinUI \\[com\\] \\{ad=1/2\\}\\s+btnGet \\[button\\] \"x7\\.1\\dK\"\\s+btnPlay \\[button\\] \"x21\\.[45]\\dK\"", s);
        ulong g = Gold;
        Do("click Window/OfflineRewardWinUI/btnPlay", "wait 1.5");
        // The video pays three times the 7.16K-7.2K base, plus up to 20 gold of income during the
        // waits.
        Assert.InRange(Gold - g, 3 * 7160ul, 3 * 7200ul + 20);
        Assert.Matches("CongratulationWinUI \\[com\\] \\{itemType=0/6\\}[\\s\\S]*iconGold \\[loader\\] icon=coin", Show());
    }

    // Offline gold: each tier pays the hours inside it times its multiple (2 h x1, 2-8 h x0.5,
    // 8-24 h x0.2, nothing beyond); quietly under 10 minutes or while a guide runs. Tank 21 (5M/s)
    // pays past the uint range; its slack is the gold of the test's own milliseconds.
    [Theory]
    [InlineData(300, true, 1160)]
    [InlineData(18000, false, 50380)]
    [InlineData(108000, false, 118080)]
    [InlineData(300, true, 1450000000, "21", 150000)]
    public void OfflineTiersPayQuietly(int secondsAway, bool guidesDone, long expected, string planes = "1,1", long slack = 15)
    {
        // In every case the window stays closed and the reward is already in gold right after
        // Restart. Case 1: (300 - 10) s x 4/s = 1160. Case 3: 7200 x 4 + 21600 x 4 x 0.5 + 57600 x
        // 4 x 0.2 = 118080, and the hours past 24 are unpaid. Case 4: 290 s x 5M/s = 1.45e9.
        if (guidesDone)
        {
            GuidesDone();
        }
        GameData.SetString("planes", planes);
        GameData.SetString("online_time", DateTime.Now.AddSeconds(-secondsAway).Ticks.ToString());
        Restart();
        Assert.DoesNotContain("OfflineRewardWinUI", Show());
        Assert.InRange((long)Gold - 500, expected - 1, expected + slack);
    }

    // Merge needs two equal open tanks below the top id; otherwise a swap (or a move to an empty plane).
    [Theory]
    [InlineData("1,1:1:10", 1, 2, "1:1,1,0,0")]
    [InlineData("25,25", 1, 2, "25,25,0,0")]
    [InlineData("1,0,2", 3, 2, "1,2,0,0")]
    [InlineData("1,1", 3, 1, "1,1,0,0")]
    [InlineData("1,1", 1, 1, "1,1,0,0")]
    public void MoveTankMergesSwapsOrMoves(string planes, int from, int to, string expected)
    {
        // With unlockTank 25, tank 25 is the top id, so two 25s are not merged. A boxed tank
        // (":1") does not merge and is swapped instead. Moving from an empty plane, or onto the
        // same plane, leaves the grid unchanged.
        Setup(planes, 25);
        PlayerData.me.MoveTank(from, to);
        Assert.Equal(expected, Grid());
    }

    // The best tank, and the last open tank, are sold only after asking; a sale pays half the gold price.
    [Theory]
    [InlineData("1,2", 1, false, 50)]
    [InlineData("1,0", 1, true, 0)]
    [InlineData("1,2:1:10", 1, true, 0)]
    public void SellGuardAsksForBestOrLastTank(string planes, int plane, bool asks, int paid)
    {
        // With unlock_tank 2, tank 1 is not the best tank, so next to an open tank 2 it sells
        // without asking. In "1,2:1:10" the tank 2 is boxed, so tank 1 is the last open tank and
        // the game asks. No gold is paid until OK; the +6 covers income.
        Setup(planes, 2);
        ulong g = Gold;
        Drag(plane, "Main/MainUI/sell");
        Assert.Equal(asks, Show().Contains("SellTankWinUI"));
        Assert.InRange(Gold - g, (ulong)paid, (ulong)paid + 6);
        if (asks)
        {
            Do("click Window/SellTankWinUI/btnOK");
            Assert.Null(PlayerData.me.GetTankByPlaneId(plane));
        }
    }

    // Quick-buy price: gold price x price-buff rate x 1.1 per earlier purchase of that tank; it
    // offers the first tank of the best's range costing at most half the next one.
    [Theory]
    [InlineData(1, 0, 2, "\"121\" icon=tank_01")]
    [InlineData(1, 2, 2, "\"108\" icon=tank_01")]
    [InlineData(1, 3, 0, "\"85\" icon=tank_01")]
    [InlineData(6, 0, 2, "\"230\" icon=tank_02")]
    public void QuickBuyPriceFollowsBuffAndPurchases(int unlockTank, int priceBuff, int buys, string button)
    {
        // Case 1: 100 x 1.1 x 1.1 = 121 after two purchases. With price buff 3 and no purchases
        // the price is 85. At unlockTank 6 the offer moves to tank 2.
        GameData.SetInt("buff_price", priceBuff);
        GameData.SetInt("tank_buys_1", buys);
        Setup("1,1", unlockTank);
        Assert.Contains("buyTank [button] " + button, Show());
    }

    // Income: base output x (1 + bought income buff + income item) x speed item, with the parts of
    // a gold piece carried over.
    [Fact]
    public void IncomeFollowsBuffsAndSpeedItem()
    {
        // The income rate is 1 + 0.3 = 130% and the speed item doubles production. So 4/s x 1.3 x
        // 2 = 10.4/s, shown as 10 and paid as about 100-110 over 10 s.
        GameData.SetInt("buff_shouyi", 3);
        GameData.SetFloat("itemZengYi_left", 100);
        Setup("1,1");
        string s = Show();
        Assert.Contains("shouyilv [label] \"收益率 130%\"", s);
        Assert.Contains("shengchanlv [label] \"生产率 200%\"", s);
        Assert.Contains("shouru [label] \"10/秒\"", s);
        ulong g = Gold;
        Do("wait 10");
        Assert.InRange(Gold - g, 100ul, 110ul);
    }

    // A purchase needs a free plane first, then the money; the tip says which is missing.
    [Theory]
    [InlineData(false, 5000, "1,0", "金币不足")]
    [InlineData(false, 999999, "1,1,1,1", "没有空余的停机位了")]
    [InlineData(true, 1000, "1,0", "钻石不足")]
    [InlineData(true, 5, "1,1,1,1", "没有空余的停机位了")]
    [InlineData(false, 100, "1,0", null)]
    public void BuyChecksTellWhyNot(bool diamond, long price, string planes, string tip)
    {
        // The full-grid rows give the plane tip even when the money is also short (999999 gold, or
        // 5 diamonds against 50 held), so the plane check comes first. The 0.1 s wait lets the tip
        // window appear.
        Setup(planes);
        bool ok = diamond ? BuyTank.CheckCanDiamondBuy((ulong)price) : BuyTank.CheckCanGoldBuy((ulong)price);
        Assert.Equal(tip == null, ok);
        Do("wait 0.1");
        string s = Show();
        if (tip == null)
        {
            Assert.DoesNotContain("TipFloatWinUI", s);
        }
        else
        {
            Assert.Contains("tip [label] \"" + tip + "\"", s);
        }
    }

    [Theory]
    [InlineData("999", "999")]
    [InlineData("1,999", "1.99K")]
    [InlineData("1500000", "1.5M")]
    [InlineData("2000000000", "2B")]
    [InlineData("1000000000000000000", "1ab")]
    [InlineData("abc", "0")]
    [InlineData("-5", "0")]
    public void LargeNumShortFormAndParsing(string text, string shortForm)
    {
        // "1,999" reads as 1999 and shows "1.99K", so the short form is cut to two decimals, not
        // rounded. Text that cannot be read, and negative text, both give 0.
        Assert.Equal(shortForm, new LargeNum(text).ToShortString());
    }

    [Fact]
    public void LargeNumAddChainsAndSubStopsAtZero()
    {
        // n becomes 3000 after the chain. The Sub result and LitterThan(1) show that n itself
        // drops to 0 instead of going negative. Adding 1 to ulong.MaxValue does not wrap to a
        // smaller value.
        LargeNum n = new LargeNum(1000);
        LargeNum add = new LargeNum(1000);
        Assert.Equal("3K", n.Add(add).Add(add).ToShortString());
        Assert.Equal("0", n.Sub(new LargeNum(5000)).ToString());
        Assert.True(n.LitterThan(1));
        Assert.False(new LargeNum(ulong.MaxValue).Add(1).LitterThan(ulong.MaxValue));
    }
}
