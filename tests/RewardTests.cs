/*
 * These tests cover daily sign-in, the lottery wheel, the income and speed buffs, the air-drop
 * drone and settings that persist. Player writes the level, finished guides, today's sign-in and
 * extra prefs, then restarts. SeedRoll fixes the engine's next 0-100 roll. Play fails if any
 * command prints "error:". On and Text look up UI paths. Prize choices in the lottery and the
 * drone depend on which band the seeded roll falls into.
 */
using System;
using System.Linq;
using System.Reflection;
using HitBall;
using Xunit;

public class RewardTests : ShopGameTest
{
    const string SIGN = "Window/SignWinUI/";
    const string WHEEL = "Window/ChouJiangWinUI/";

    /// <summary>
    /// No Player call here, so this is a fresh game that has not signed in. The first day pays 10
    /// diamonds (50 to 60). When the window is reopened, day 0 shows as got and both claim buttons
    /// are gone.
    /// </summary>
    [Fact]
    public void SignInGivesTodaysDiamonds()
    {
        Play("click Main/MainUI/btnsRightTop/btnSign", "wait 1", "click " + SIGN + "btnGet");
        Assert.Equal(60ul, Diamond);
        Assert.Equal(1, PlayerSignIn.inst.signedDayCount);
        Play("click Window/CongratulationWinUI/btnOK", "wait 3", "click Main/MainUI/btnsRightTop/btnSign", "wait 1");
        Assert.Contains("day0 [com] {day=0/7, got=1/2}", Show());
        Assert.False(On(SIGN + "btnGet") || On(SIGN + "btnPlay"));
    }

    // Signed days before today (last sign-in yesterday), by video or not: the day's reward, then the
    // count; after the seventh day the cycle starts again.
    [Theory]
    [InlineData(0, true, 30ul, 1)]
    [InlineData(6, false, 50ul, 7)]
    [InlineData(7, false, 10ul, 1)]
    public void SignInDays(int signed, bool video, ulong reward, int after)
    {
        // sign_day set to yesterday keeps the streak going. With 0 days signed, the video claim
        // pays 30, where the first test's plain claim paid 10. After 7 signed days the cycle
        // restarts at day 1 with 10 diamonds and a count of 1.
        Player(1, "sign_count", signed, "sign_day", Day(-1), "guide_4", false);
        Play("click Main/MainUI/btnsRightTop/btnSign", "wait 1", "click " + SIGN + (video ? "btnPlay" : "btnGet"), "wait 2");
        Assert.Equal(50 + reward, Diamond);
        Assert.Equal(after, PlayerSignIn.inst.signedDayCount);
        Assert.True(PlayerSignIn.inst.signedToday);
    }

    [Fact]
    public void SignWinOpensByItselfOnceAfterGuide4()
    {
        // The fresh game's guides are unfinished, so the window stays shut. Once Player marks
        // guide 4 done with the last sign-in yesterday, it opens at start. After closing it, the
        // rebuild caused by a language change does not open it again.
        Assert.False(On("Window/SignWinUI"));
        Player(1, "sign_day", Day(-1));
        Assert.True(On("Window/SignWinUI"));
        Play("click " + SIGN + "win/btnClose", "wait 1", "click Main/MainUI/btnSet", "select Window/SettingWinUI/lang en", "wait 1");
        Assert.False(On("Window/SignWinUI"));
    }

    [Fact]
    public void LotterySpinGrantsPrize()
    {
        // Level 5 unlocks the wheel. A roll in [3,5) gives the 100-diamond prize (50 to 150).
        // While the spin runs, btnGo is hidden. Afterwards two free spins are left.
        Player(5);
        Play("click Main/MainUI/btnsRightTop/btnChoujiang", "wait 1");
        SeedRoll(3, 5);
        Play("click " + WHEEL + "btnGo", "wait 1");
        Assert.False(On(WHEEL + "btnGo"));
        Play("wait 3");
        Assert.Equal("x100", Text("Window/CongratulationWinUI/amount"));
        Assert.Equal(150ul, Diamond);
        Play("click Window/CongratulationWinUI/btnOK", "wait 3");
        Assert.Equal(string.Format(GameStrings.Get("fmtChouJiangFreeTimes"), 2), Text(WHEEL + "freeCount"));
        Assert.True(On(WHEEL + "btnGo"));
    }

    // Free spins used up: a paid spin for 5 diamonds, and a video gives one more free spin.
    [Fact]
    public void LotteryPaidAndVideoSpins()
    {
        // Using 3 spins today exhausts the free spins, so btnGo is hidden and a reset countdown
        // shows. The paid spin costs 5 diamonds (50 to 45). Its roll in [35,65) activates the
        // speed item.
        Player(5, "choujiang_used", 3, "choujiang_used_day", Day(0));
        Play("click Main/MainUI/btnsRightTop/btnChoujiang", "wait 1");
        Play("click " + WHEEL + "btnHelp", "wait 1", "click Window/ChouJiangHelpWinUI/win/btnClose", "wait 1");
        Assert.False(On(WHEEL + "btnGo"));
        Assert.Matches(@"\d\d:\d\d:\d\d", Text(WHEEL + "resetTime"));
        SeedRoll(35, 65);
        Play("click " + WHEEL + "btnBuy", "wait 4");
        Assert.Equal(45ul, Diamond);
        Assert.True(ItemBuffZengYi.inst.actived);
        Play("click Window/CongratulationWinUI/btnOK", "wait 1", "click " + WHEEL + "btnPlay", "wait 2");
        Assert.Equal(1, PlayerChouJiang.inst.GetTimesInfo(out TimeSpan _));
        Assert.True(On(WHEEL + "btnGo"));
    }

    // Prize odds: 6 (48 h gold) 1%, 4 (24 h gold) 2%, 1 (diamonds) 2%, 2 (income) 30%, 5 (speed) 30%, 3 (tanks) 35%.
    [Fact]
    public void LotteryOdds()
    {
        Player(5);
        // randomItemId is private, so it is called by reflection on a bare ChouJiangWin. Over
        // 20000 rolls, n[id] / 200 gives a percentage, and each must be within 0.8 points of the
        // stated odds. Index 0 is never expected.
        MethodInfo roll = typeof(ChouJiangWin).GetMethod("randomItemId", BindingFlags.NonPublic | BindingFlags.Instance);
        var win = new ChouJiangWin();
        UnityEngine.Random.InitState(7);
        int[] n = new int[7];
        for (int i = 0; i < 20000; i++)
        {
            n[(int)roll.Invoke(win, null)]++;
        }
        double[] expect = { 0, 2, 30, 35, 2, 30, 1 };
        for (int id = 1; id <= 6; id++)
        {
            Assert.InRange(n[id] / 200.0, expect[id] - 0.8, expect[id] + 0.8);
        }
    }

    // The tank prize waits for guide 3 (the speed card instead); then four boxed tanks (two fit the grid).
    [Theory]
    [InlineData(false, "itemType=3/6")]
    [InlineData(true, "itemType=5/6")]
    public void LotteryTankPrizeAfterGuide3(bool guide3, string page)
    {
        Player(5, "guide_3", guide3);
        Play("click Main/MainUI/btnsRightTop/btnChoujiang", "wait 1");
        // A roll in [65,100) picks the tank prize. The two start tanks fill planes 1 and 2, so at
        // most planes 3 and 4 of planes 1-4 can hold boxed prize tanks.
        SeedRoll(65, 100);
        Play("click " + WHEEL + "btnGo", "wait 4");
        Assert.Contains("CongratulationWinUI [com] {" + page + "}", Show());
        int boxed = Enumerable.Range(1, 4).Count(p => PlayerData.me.GetTankByPlaneId(p)?.state == TankState.GoldBoxed);
        Assert.Equal(guide3 ? 2 : 0, boxed);
    }

    [Fact]
    public void SpeedBuffByVideoShowsOnMainButton()
    {
        // Speed from a video: afterwards the window closes, the speed item is active, the main
        // button shows its progress and production reads 200%.
        Play("click Main/MainUI/btnSpeed", "wait 1");
        Assert.Contains("btnBuy [button] \"10\" disabled", Show());
        Play("click Window/SpeedWinUI/btnPlay", "wait 2");
        Assert.False(On("Window/SpeedWinUI"));
        Assert.True(ItemBuffZengYi.inst.actived);
        Assert.True(On("Main/MainUI/btnSpeed/progress"));
        Assert.Contains("生产率 200%", Show());
    }

    // Income and speed items bought in the shop: each doubles the income for 300 s, gold rain
    // while the income item runs; both clocks run down together.
    [Fact]
    public void BuffClocksAndRates()
    {
        // The two diamond rows cost 30 in all (50 to 20). Both items double income, so 4 x 2 x 2 =
        // 16/s, which is about 160 in 10 s. At 150 of 300 s each clock is near 0.5. By 301 s both
        // have ended, and income is back to the base output.
        Player(4);
        string row = SHOP + "items/list/ShopItemRow#";
        Play("click Main/MainUI/btnShop", "click " + SHOP + "tabItems", "click " + row + "2/btnDiamond", "click " + row + "3/btnDiamond", "click " + SHOP + "btnBack");
        Assert.Equal(20ul, Diamond);
        Assert.Contains("Effect_goldenRain", Show());
        ulong gold = Gold;
        Play("wait 10");
        Assert.InRange(Gold - gold, 144ul, 176ul);
        Assert.Equal(16f, PlayerData.me.GetIncomePerSeconds());
        Play("wait 140");
        Assert.InRange(ItemBuffShouYi.inst.GetProgress(), 0.48f, 0.52f);
        Assert.InRange(ItemBuffZengYi.inst.GetProgress(), 0.48f, 0.52f);
        Play("wait 151");
        Assert.False(ItemBuffShouYi.inst.actived || ItemBuffZengYi.inst.actived);
        Assert.Equal(PlayerData.me.GetAllTankBaseOutput(), PlayerData.me.GetIncomePerSeconds());
        Assert.DoesNotContain("Effect_goldenRain", Show());
    }

    [Fact]
    public void AirDropOffersItemForDiamonds()
    {
        // Level 3 lets the drone fly, and it is on screen after 62 s. A roll in [0,40) makes it
        // offer the income item. Buying it costs 10 diamonds (50 to 40).
        Player(3);
        Assert.False(On("Main/MainUI/uav"));
        Play("wait 62");
        SeedRoll(0, 40);
        Play("click Main/MainUI/uav/btn", "wait 1");
        Assert.False(On("Main/MainUI/uav"));
        Assert.True(On("Window/AirDropWinUI/shouyi"));
        Assert.Equal(ItemBuffShouYi.inst.name, Text("Window/AirDropWinUI/tip"));
        Play("click Window/AirDropWinUI/btnBuy");
        Assert.Equal(40ul, Diamond);
        Assert.True(ItemBuffShouYi.inst.actived);
    }

    // Untapped, the drone flies 20 s and comes back after appearAgains[0] = 30 s; below level 3 never.
    // A main screen rebuilt (new language) during the countdown keeps the seconds already passed.
    [Theory]
    [InlineData(3, true, false)]
    [InlineData(2, false, false)]
    [InlineData(3, true, true)]
    public void AirDropSchedule(int level, bool flies, bool rebuilt)
    {
        // Without a rebuild, the drone is present at 62 s, gone 21 s later and back after 31 more.
        // With a rebuild, the UI is rebuilt at 40 s and the check comes at 61 s. The drone is
        // already flying then, so the countdown was not restarted.
        Player(level);
        if (rebuilt)
        {
            Play("wait 40", "click Main/MainUI/btnSet", "select Window/SettingWinUI/lang en", "wait 21");
        }
        else
        {
            Play("wait 62");
        }
        Assert.Equal(flies, On("Main/MainUI/uav"));
        Play("wait 21");
        Assert.False(On("Main/MainUI/uav"));
        Play("wait 31");
        Assert.Equal(flies, On("Main/MainUI/uav"));
    }

    [Fact]
    public void SettingsKeptAcrossRestart()
    {
        const string SET = "Window/SettingWinUI/";
        // This unchecks sound and shake and switches to English, so the start button reads "Level
        // 1". After Restart both check lines end right after "[button]", and the mute, shake and
        // language values are all read back from prefs.
        Play("click Main/MainUI/btnSet", "click " + SET + "chkSound", "click " + SET + "chkShake", "select " + SET + "lang en", "wait 1");
        Assert.Equal("Level 1", Text("Main/MainUI/btnStart"));
        Assert.True(GameAudio.inst.isMute);
        Restart();
        Play("click Main/MainUI/btnSet");
        Assert.Contains("chkSound [button]\n", Show());
        Assert.Contains("chkShake [button]\n", Show());
        Assert.Equal("en", SuperFramework.Languages.currLang);
        Assert.Equal("Level 1", Text("Main/MainUI/btnStart"));
        Assert.True(GameAudio.inst.isMute);
        Assert.False(GameData.GetData<bool>("opt_shake"));
    }
}
