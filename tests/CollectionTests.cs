// Jobs of maps, tanks and shells, guides, exit prompt, ads, test panel, FPS,
// audio and blend modes, each run from the start; then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FairyGUI;
using HitBall;
using SuperFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the game through typed commands and a text dump of the shown UI and scene, after putting
/// player state (finished chapters, diamonds, guide flags, lent map or shell ids) in place, then
/// checks that dump, the player singletons and the list of open ads. RestartWith and Restart reload
/// the game so that values written before them are read at startup. The local Do checks every
/// command's output, so a renamed UI path fails as an error instead of passing unnoticed. Guide and
/// Music read the current guide window and the playing clips; Child reaches into a UI component for
/// its visibility.
/// </summary>
public class CollectionTests : GameTest
{
    // Restarts on the same prefs with the given start flags set (ResetStatics clears them).
    void RestartWith(Action flags)
    {
        // Saving first lets the restarted game read the values the test has written so far.
        PlayerPrefs.Save();
        ResetStatics();
        // The flags are set after ResetStatics, which would clear them, and before Start, so
        // startup already sees them.
        flags();
        GameHost.Start(prefs);
    }

    // Typed commands that must all find what they touch.
    static new string Do(params string[] commands)
    {
        string output = GameTest.Do(commands);
        Assert.DoesNotContain("error:", output);
        return output;
    }

    /// <summary>
    /// Writes guide_&lt;id&gt; as true for each id, e.g. ids 2, 3, 4 set guide_2, guide_3 and
    /// guide_4; a following Restart makes the main screen read them.
    /// </summary>
    static void DoneGuides(params int[] ids)
    {
        foreach (int id in ids)
        {
            GameData.SetBool("guide_" + id, true);
        }
    }

    static string Guide()
    {
        // Multiline makes ^ match each line start; a line needs exactly two leading spaces,
        // GuideUI, one digit and " [com]", so the result is e.g. "GuideUI5", or null when no guide
        // window is shown.
        Match m = Regex.Match(Show(), @"^  (GuideUI\d) \[com\]", RegexOptions.Multiline);
        return m.Success ? m.Groups[1].Value : null;
    }

    static string Music()
    {
        // Names of all playing clips, comma-joined; with exactly one playing the result is just
        // its name, e.g. "bgm".
        return string.Join(",", UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name));
    }

    static GObject Child(string path, string name)
    {
        // The path must name a UI component, otherwise the cast throws.
        return ((GComponent)GameHost.FindUI(path)).GetChild(name);
    }

    [Fact]
    public void MapsTryByVideoUseAndRandom()
    {
        const string win = "Window/LvChengWinUI/";
        Do("click Main/MainUI/btnsRightTop/btnLvCheng", "wait 1");
        Assert.Contains("LvChengWinUI [com] {ad=1/2, state=3/4}", Show());
        Do("click " + win + "btnPlay", "wait 2");
        Assert.True(PlayerLvCheng.inst.usingId_AD > 1);
        Assert.Contains("inUse [image]", Show());
        // After the two left steps, btnUse takes the shown map; the asserts show it is map 1 and
        // that choosing a map clears the video-lent id to -1.
        Do("click " + win + "btnLeft", "wait 1", "click " + win + "btnLeft", "wait 1", "click " + win + "btnUse");
        Assert.Contains("icon=map_1", Show());
        Assert.Equal(1, PlayerLvCheng.inst.usingId);
        Assert.Equal(-1, PlayerLvCheng.inst.usingId_AD);
        Do("click " + win + "rand");
        Assert.True(PlayerLvCheng.inst.isRandom);
    }

    [Theory]
    [InlineData(0, "1", null)]
    [InlineData(2, "1,2", 2)]
    [InlineData(3, "1,2,3", 2)]
    public void MapsUnlockWithFinishedChapters(int finished, string unlocked, int? tip)
    {
        PlayerData.me.finishChapter = finished;
        Assert.Equal(unlocked, string.Join(",", PlayerLvCheng.inst.GetAllUnlock()));
        Assert.Equal(tip, PlayerLvCheng.inst.GetTipUnlock()?.id);
        // Once the tip for map 2 is given, the next tip is map 3 only when at least 3 chapters are
        // finished; with 0 or 2 there is none.
        PlayerLvCheng.inst.DoGiveTip(2);
        Assert.Equal(finished >= 3 ? 3 : (int?)null, PlayerLvCheng.inst.GetTipUnlock()?.id);
    }

    // The battle loads the video-lent map and shell (over a chosen one of higher id too), unless
    // random mode picks among the unlocked maps only.
    [Theory]
    [InlineData(false, 1, 3, "Hitball_Battle3")]
    [InlineData(false, 3, 2, "Hitball_Battle2")]
    [InlineData(true, 1, 3, "Hitball_Battle1")]
    public void BattleLoadsLentMapAndShellOrRandomUnlockedMap(bool random, int usingId, int lentId, string scene)
    {
        // Map and shell get the same ids; the lent id wins even when lower than the chosen one, as
        // in the (3, 2) case.
        PlayerLvCheng.inst.isRandom = random;
        PlayerLvCheng.inst.usingId = usingId;
        PlayerLvCheng.inst.usingId_AD = lentId;
        PlayerPaoDan.inst.usingPaoDanId = usingId;
        PlayerPaoDan.inst.usingPaoDanId_AD = lentId;
        // The shot puts a shell under paodanPos, so its first child's name is the shell id in use.
        Do("click Main/MainUI/btnStart", "wait 3", "touch Main/BattleUI/shoot");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(lentId.ToString(), GameHost.FindScene("changjing/tank/paodanPos").transform.GetChild(0).name);
    }

    [Fact]
    public void ShellTipUnlockUseAndTankTryByVideo()
    {
        // Both values are written before Restart so startup opens the new-shell tip window, whose
        // btnGo leads to the tank window.
        GameData.SetInt("unlock_tank", 3);
        PlayerData.me.finishChapter = 1;
        Restart();
        Do("click Window/NewAmmoWinUI/btnGo", "wait 1");
        Assert.Contains("paodan [com] {state=2/4}", Show());
        Do("click Window/TanksWinUI/paodan/btnUnlock");
        // Unlocking shell 2 costs 20 diamonds and makes it the shell in use at once.
        Assert.Equal("30", PlayerData.me.diamond.ToString());
        Assert.False(PlayerPaoDan.inst.GetInfo(2).isLocked);
        Assert.Equal(2, PlayerPaoDan.inst.usingPaoDanId);
        Do("click Window/TanksWinUI/paodan/btnLeft", "wait 1", "click Window/TanksWinUI/paodan/btnUse");
        Assert.Equal(1, PlayerPaoDan.inst.usingPaoDanId);
        Do("click Window/TanksWinUI/tabTank", "click Window/TanksWinUI/tank/btnPlay", "wait 2");
        // Tank 3 is the highest unlocked, so the video lends one of the next two.
        Assert.Contains(PlayerData.me.usingTankId_AD, new[] { 4, 5 });
        Assert.Contains("tank [com] {state=1/4}", Show());
    }

    // Shell 2 unlocks for 20 diamonds from chapter 1 with a level-3 tank; only then the unlock
    // button shows (state 2) and the tip window opens, else it can be tried by video (state 3).
    [Theory]
    [InlineData(1, 3, 20, 2)]
    [InlineData(0, 3, 50, 3)]
    [InlineData(1, 2, 50, 3)]
    [InlineData(1, 3, 19, 3)]
    public void ShellUnlockNeedsChapterTankAndDiamonds(int finished, int tank, int diamonds, int state)
    {
        GameData.SetInt("unlock_tank", tank);
        Restart();
        PlayerData.me.finishChapter = finished;
        // Taking 50 away and adding the case's value sets the balance to that value; 19 is one
        // short of the 20 price and falls to state 3.
        PlayerData.me.DelDiamond(50);
        PlayerData.me.AddDiamond((ulong)diamonds);
        Assert.Equal(state == 2, Show().Contains("NewAmmoWinUI"));
        // Opens the tank window on shell 2's page; the run lets it show.
        new TanksWin(PlayerPaoDan.inst.GetInfo(2));
        GameHost.Run(0.5f);
        Assert.Contains("paodan [com] {state=" + state + "/4}", Show());
        Assert.Equal(state == 2, Child("Window/TanksWinUI/paodan", "btnUnlock").internalVisible);
        Assert.Equal(state == 3, Child("Window/TanksWinUI/paodan", "btnPlay").internalVisible);
    }

    /// <summary>
    /// Guides come in the order 1, 5, 2, 3, 4, each closing as soon as its step is done: a shot, a
    /// merge drag, a sell drag.
    /// </summary>
    [Fact]
    public void GuidesOpenInOrderAndCloseWhenDone()
    {
        Assert.Equal("GuideUI1", Guide());
        Do("click Main/MainUI/btnStart", "wait 3");
        Assert.Equal("GuideUI5", Guide());
        Do("touch Main/BattleUI/shoot", "wait 1");
        Assert.Null(Guide());
        Do("click Main/BattleUI/btnPause", "click Window/PauseWinUI/btnBack", "wait 3");
        Assert.Equal("GuideUI2", Guide());
        Do("click Main/MainUI/buyTank", "wait 1");
        Assert.Equal("GuideUI3", Guide());
        Do("drag Main/MainUI/place/tanks/TankCell#0/tank Main/MainUI/place/tanks/TankCell#1/tank", "wait 1");
        Assert.Null(Guide());
        Do("click Window/NewTankWinUI/btnOK", "wait 2");
        Assert.Equal("GuideUI4", Guide());
        Do("drag Main/MainUI/place/tanks/TankCell#2/tank Main/MainUI/sell", "wait 1");
        Assert.Null(Guide());
        // All five guide ids must be recorded as done at the end.
        Assert.True(new[] { 1, 2, 3, 4, 5 }.All(PlayerGuide.inst.isGuideDone));
    }

    // The main screen opens the first guide not yet done, in the order 1-4, whatever else is done.
    [Theory]
    [InlineData(new[] { 2, 3, 4 }, "GuideUI1")]
    [InlineData(new[] { 1, 2, 3, 4 }, null)]
    public void MainGuidesFollowTheirOrder(int[] done, string shown)
    {
        // Flags are written before Restart because the main screen picks its guide at startup.
        DoneGuides(done);
        Restart();
        Assert.Equal(shown, Guide());
    }

    [Fact]
    public void EscapeAsksBeforeQuitting()
    {
        // With guides still pending, escape shows no exit prompt.
        Do("key escape");
        Assert.DoesNotContain("TipExitGameWinUI", Show());
        DoneGuides(1, 2, 3, 4, 5);
        Restart();
        Do("key escape");
        Assert.Contains("TipExitGameWinUI", Show());
        // The exit prompt opens its own ad, which closes again with the prompt.
        Assert.Contains("exit_game", ADManager.Instance.openAds);
        Do("click Top/TipExitGameWinUI/btnCancel");
        Assert.DoesNotContain("TipExitGameWinUI", Show());
        Assert.DoesNotContain("exit_game", ADManager.Instance.openAds);
        Do("key escape", "click Top/TipExitGameWinUI/btnOK");
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void VideoButtonShowsWhenReadyAndRewardsItsOwnVideo()
    {
        // Console output is captured to read the [tj] video log lines; the finally block restores
        // it even when an assert fails.
        TextWriter stdout = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            new LvChengWin();
            GObject btn = Child("Window/LvChengWinUI", "btnPlay");
            // The video button stays hidden until a frame has run and the video is ready.
            Assert.False(btn.internalVisible);
            GameHost.Run(0.1f);
            Assert.True(btn.internalVisible);
            // A success event dispatched without the button's request lends nothing; only the
            // video the button starts rewards, and only after it completes (the 1 s wait).
            EventManager.GetInstance.DispatchEvent("home_mfzs_video_success");
            Assert.Equal(-1, PlayerLvCheng.inst.usingId_AD);
            Do("click Window/LvChengWinUI/btnPlay");
            Assert.Equal(-1, PlayerLvCheng.inst.usingId_AD);
            Do("wait 1");
            Assert.True(PlayerLvCheng.inst.usingId_AD > 1);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("[tj] onVideoShow xxtk_AD_home", log.ToString());
        Assert.Contains("[tj] onVideoCompleted xxtk_AD_home", log.ToString());
    }

    [Fact]
    public void BannerInterstitialAndNativeAdsOpenAndClose()
    {
        // During the battle only the banner is open once the first shot has been fired.
        Do("click Main/MainUI/btnStart", "wait 3", "touch Main/BattleUI/shoot", "wait 1");
        Assert.Equal(new[] { "banner" }, ADManager.Instance.openAds);
        Do("click Main/BattleUI/btnPause");
        Assert.Contains("pause", ADManager.Instance.openAds);
        Do("click Window/PauseWinUI/btnResume");
        Assert.DoesNotContain("pause", ADManager.Instance.openAds);
        // Four more shots spend the rest of the five shells; the 15 s wait lets every shell land
        // and the chapter be judged failed, leaving the fail window open with its ads.
        for (int i = 0; i < 4; i++)
        {
            Do("touch Main/BattleUI/shoot", "wait 1");
        }
        Do("wait 15");
        Assert.Contains("level_fail", ADManager.Instance.openAds);
        Assert.Contains("yuans", ADManager.Instance.openAds);
        Do("click Window/BattleResultFailWinUI/btnBack", "wait 3");
        // Leaving the battle closes every ad, the banner included.
        Assert.Empty(ADManager.Instance.openAds);
    }

    [Fact]
    public void TestPanelAddsDiamondsAndChoosesTheChapter()
    {
        // The test panel flag must be set in RestartWith's callback, after statics are cleared.
        RestartWith(() => HitBall.GameTest.isEnabled = true);
        const string win = "Top/TestWinUI/";
        Do("click Main/MainUI/level", "click " + win + "addGoldDiam/amount1", "click " + win + "addGoldDiam/btnAddDiam");
        Assert.Equal("1000050", PlayerData.me.diamond.ToString());
        Do("type " + win + "selectChapter/input 5", "click " + win + "selectChapter/chk", "click " + win + "selectChapter/btnOK",
            "click " + win + "win/btnClose", "click Main/MainUI/btnStart", "wait 3");
        // The panel's chapter 5 is loaded instead of the sub-level's own chapter.
        Assert.NotNull(GameHost.FindScene("changjing/jiazi/5"));
    }

    // Only ids 1..CHAPTER_COUNT (10) are kept; the arrows never leave that range.
    [Theory]
    [InlineData("10", "btnRight", true, 10)]
    [InlineData("1", "btnLeft", true, 1)]
    [InlineData("0", "btnRight", true, 1)]
    [InlineData("11", null, false, 0)]
    [InlineData("x", null, false, 0)]
    public void TestPanelKeepsOnlyValidChapters(string typed, string arrow, bool selected, int id)
    {
        // Traces: "10" with right stays 10, "1" with left stays 1, "0" with right becomes 1; "11"
        // and "x" leave no chapter selected and the id at 0.
        RestartWith(() => HitBall.GameTest.isEnabled = true);
        const string sel = "Top/TestWinUI/selectChapter/";
        Do("click Main/MainUI/level", "type " + sel + "input " + typed, "click " + sel + "chk");
        if (arrow != null)
        {
            Do("click " + sel + arrow);
        }
        Do("click " + sel + "btnOK");
        Assert.Equal(selected, HitBall.GameTest.isSelectedChapter);
        Assert.Equal(id, HitBall.GameTest.selectedChapterId);
    }

    [Fact]
    public void FpsShownInBattle()
    {
        // With the FPS flag on at startup, the battle shows a counter that reads 30.
        RestartWith(() => GameCtrl.isFpsToolEnabled = true);
        Do("click Main/MainUI/btnStart", "wait 3");
        Assert.Contains("fps [text] \"fps:30\"", Show());
    }

    [Fact]
    public void MusicPerSceneAndShortSounds()
    {
        Assert.Equal("bgm", Music());
        Do("click Main/MainUI/btnStart", "wait 3", "touch Main/BattleUI/shoot", "wait 0.5");
        Assert.Equal("Sound_environment_01", Music());
        // Short sounds play as one-shots on the Stage's own AudioSource, so its last one-shot
        // shows the fire sound.
        AudioSource shared = Stage.inst.gameObject.GetComponent<AudioSource>();
        Assert.Equal("Sound_fire_ammo1", shared.lastOneShot.name);
    }

    // Mute silences music and short sounds; unmuted, music plays at volumeScale.
    [Theory]
    [InlineData(false, 0.5f, 1f)]
    [InlineData(true, 0f, 0f)]
    public void MuteAndVolumes(bool mute, float musicVol, float soundVol)
    {
        GameAudio.inst.volumeScale = 0.5f;
        // Setting the opposite value first makes the second assignment a real change, so the mute
        // setter acts even if the value already matched.
        GameAudio.inst.isMute = !mute;
        GameAudio.inst.isMute = mute;
        GameCtrl.PlayShortSound("Sound_inform");
        GameHost.Run(0.1f);
        AudioSource bgm = UnityEngine.Object.FindObjectsOfType<AudioSource>().First(a => a.clip?.name == "bgm");
        // Unmuted, music plays at volumeScale 0.5 while one-shots play at 1; muted, both are 0.
        Assert.Equal(musicVol, bgm.volume, 3);
        Assert.Equal(soundVol, Stage.inst.gameObject.GetComponent<AudioSource>().lastOneShotVolume, 3);
    }

    [Theory]
    [InlineData(BlendMode.Normal, UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 0)]
    [InlineData(BlendMode.Multiply, UnityEngine.Rendering.BlendMode.DstColor, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 1)]
    [InlineData(BlendMode.One_OneMinusSrcAlpha, UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 0)]
    public void MaterialGetsItsBlendFactors(BlendMode mode, UnityEngine.Rendering.BlendMode src, UnityEngine.Rendering.BlendMode dst, int pma)
    {
        // Apply writes the mode's source and destination factors and a premultiply option (1 only
        // for Multiply) into material floats.
        var mat = new Material();
        BlendModeUtils.Apply(mat, mode);
        Assert.Equal((float)src, mat.GetFloat("_BlendSrcFactor"));
        Assert.Equal((float)dst, mat.GetFloat("_BlendDstFactor"));
        Assert.Equal(pma, mat.GetFloat("_ColorOption"));
        // Override changes the factors a mode stands for but leaves a material already set
        // untouched; only the next Apply writes the new destination factor, Zero.
        BlendModeUtils.Override(mode, UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.Zero);
        Assert.Equal((float)dst, mat.GetFloat("_BlendDstFactor"));
        BlendModeUtils.Apply(mat, mode);
        Assert.Equal((float)UnityEngine.Rendering.BlendMode.Zero, mat.GetFloat("_BlendDstFactor"));
    }
}
