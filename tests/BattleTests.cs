// Battle jobs and the rules they rest on: chapter choice, perfect streak, ammo floor, revive,
// skill energy, and when a chapter is decided. The engine stand-in has no physics, so the tests deliver
// the contacts it would report (a goal on the ground, a shell on a goal) as the `contact` command does.
using System.Linq;
using HitBall;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    static BattleCtrl Ctrl { get { return BattleCtrl.inst; } }

    static void StartBattle()
    {
        Do("click Main/MainUI/btnStart", "wait 1");
    }

    static GameObject Scene(string path)
    {
        return GameHost.FindScene(path);
    }

    // Every goal of the chapter falls onto the ground (each then disappears in 2 s).
    static void DropGoals()
    {
        foreach (BattleGoal g in BattleChapter.inst.GetComponentsInChildren<BattleGoal>())
        {
            EngineHost.Contact(g.gameObject, Scene("ground"));
        }
    }

    // Fires `shots` shells, then the goals fall; the next sub-level loads.
    static void ClearChapter(int shots = 1)
    {
        for (int i = 0; i < shots; i++)
        {
            Do("touch Main/BattleUI/shoot");
        }
        DropGoals();
        Do("wait 5");
    }

    // Fires every shell and lets them all end their flight (5 s); the fail wait then starts.
    static void ShootAll()
    {
        for (int i = 0; i < 10 && Ctrl.ammoCount > 0; i++)
        {
            Do("touch Main/BattleUI/shoot");
        }
        Do("wait 5.5");
    }

    static int ChapterId()
    {
        return int.Parse(Scene("changjing/jiazi").transform.GetChild(0).name);
    }

    static void Contact(string a, string b)
    {
        EngineHost.Contact(Scene(a), Scene(b));
        GameHost.Run(0.1f);
    }

    // Loads sub-level 4 until it draws chapter 8 (8 shells: above the floor even when cut by 2).
    static void LoadChapter8()
    {
        Random.InitState(3);
        for (int i = 0; i < 20; i++)
        {
            Ctrl.LoadChapter(4);
            GameHost.Run(0.1f);
            if (ChapterId() == 8)
            {
                break;
            }
        }
        Assert.Equal(8, ChapterId());
    }

    [Fact]
    public void StartBattle_LoadingThenChapterWithAmmo()
    {
        PlayerLvCheng.inst.usingId = 2;
        GameHost.FindUI("Main/MainUI/btnStart").SimulateClick();
        GameHost.Run(GameHost.FRAME);
        Assert.Contains("LoadingWinUI", Show());
        Do("wait 1");
        string s = Show();
        Assert.DoesNotContain("LoadingWinUI", s);
        Assert.DoesNotContain("MainUI", s);
        Assert.Contains("scene Hitball_Battle2:", s);
        Assert.Contains("paodan [label] \"x5\"", s);
        Assert.Contains("wood1 <xxtk_goal_wood>", s);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Ctrl.levelId, Ctrl.subLevelId, ChapterId() });
    }

    [Fact]
    public void Shoot_TankTurnsShellFliesAmmoCountsDown()
    {
        StartBattle();
        EngineHost.mousePosition = new Vector3(100, 700, 0);
        GameHost.FindUI("Main/BattleUI/shoot").SimulateTouchBegin();
        GameHost.Run(0.2f);
        float yaw = BattleTank.inst.transform.Find("01_a").localEulerAngles.y;
        Assert.InRange(yaw, 190f, 350f);
        BattleAmmo shell = Object.FindObjectsOfType<BattleAmmo>().Single();
        Assert.True(shell.GetComponent<Rigidbody>().velocity.magnitude > 20);
        Assert.Contains("paodan [label] \"x4\"", Show());
        // Four more shells, then a touch at zero fires nothing.
        Do("touch Main/BattleUI/shoot", "touch Main/BattleUI/shoot", "touch Main/BattleUI/shoot", "touch Main/BattleUI/shoot");
        Do("touch Main/BattleUI/shoot");
        Assert.Equal(5, Scene("changjing/tank/paodanPos").transform.childCount);
        Assert.Contains("paodan [label] \"x0\" {color=1/2}", Show());
        Assert.DoesNotContain("btnSkill", Show());
    }

    [Theory]
    [InlineData("btnGet", 60)]
    [InlineData("btnPlay", 80)]
    public void ClearFiveSubLevels_DiamondsNewMapAndBackToMain(string button, int diamonds)
    {
        StartBattle();
        for (int sub = 1; sub <= 4; sub++)
        {
            ClearChapter();
            Assert.Equal(sub + 1, Ctrl.subLevelId);
        }
        Do("touch Main/BattleUI/shoot");
        DropGoals();
        Do("wait 3.2");
        Assert.Contains("BattleResultGuliWinUI [com] {show=0/5}", Show());
        Do("wait 2");
        string s = Show();
        Assert.Contains("BattleResultSuccWinUI [com] {state=0/2, ad=1/2}", s);
        Assert.Contains("NewLvChengWinUI", s);
        Assert.Equal(1, PlayerData.me.finishChapter);
        Do("click Window/NewLvChengWinUI/btnOK", "click Window/BattleResultSuccWinUI/" + button, "wait 2");
        Assert.DoesNotContain("btnGet", Show());
        Do("click Window/CongratulationWinUI/btnOK", "wait 2");
        Assert.Contains("btnStart [button] \"第2关\"", Show());
        Assert.Equal(diamonds.ToString(), PlayerData.me.diamond.ToString());
    }

    [Theory]
    [InlineData("btnBack", "MainUI [com]")]
    [InlineData("btnPlay", "ChouJiangWinUI")]
    public void FailChapter_ReviveByVideoThenFailWindow(string button, string shown)
    {
        StartBattle();
        ShootAll();
        Do("wait 4");
        Assert.Contains("BattleResultFuhuoWinUI [com] {ad=1/2}", Show());
        Do("click Window/BattleResultFuhuoWinUI/btnPlay", "wait 2");
        Assert.Equal(BattleCtrl.AMMO_COUNT_FUHUO, Ctrl.ammoCount);
        Assert.Contains("paodan [label] \"x5\"", Show());
        // The revive re-arms the check: the chapter fails again once these shells are spent.
        ShootAll();
        Do("wait 4", "wait 5.5");
        Assert.Contains("BattleResultFailWinUI", Show());
        Do("click Window/BattleResultFailWinUI/" + button, "wait 1");
        Assert.Contains(shown, Show());
        Assert.Equal(0, PlayerData.me.finishChapter);
    }

    [Fact]
    public void FullEnergy_FiresSkillShellThatSwallowsGoals()
    {
        GameData.SetInt("skillEnergy", 100);
        StartBattle();
        Assert.DoesNotContain("dark [image]", Show());
        Do("click Main/BattleUI/btnSkill");
        Assert.True(Ctrl.isUseSkill);
        Assert.Contains("energy [image] fill=0", Show());
        Do("touch Main/BattleUI/shoot");
        BattleAmmo skill = Object.FindObjectsOfType<BattleAmmo>().Single();
        Assert.True(skill.isSkill);
        Assert.False(Ctrl.isUseSkill);
        Contact("changjing/tank/paodanPos/1", "changjing/jiazi/1/wood1");
        Assert.Equal("1", Scene("changjing/tank/paodanPos/1/wood1").transform.parent.name);
        Do("wait 2");
        Assert.DoesNotContain("wood1", Show());
    }

    [Theory]
    [InlineData("cn", false)]
    [InlineData("en", true)]
    public void VideoSkill_ConfirmedFirstInEnglish(string lang, bool asks)
    {
        if (lang != SuperFramework.Languages.currLang)
        {
            Do("click Main/MainUI/btnSet", "select Window/SettingWinUI/lang " + lang, "wait 1");
        }
        StartBattle();
        Do("click Main/BattleUI/btnSkill");
        Assert.Equal(asks, Show().Contains("ConfirmSkillWinUI"));
        if (asks)
        {
            Assert.Equal(0, Time.timeScale);
            Do("click Window/ConfirmSkillWinUI/btnYes");
        }
        Do("wait 2");
        Assert.True(Ctrl.isUseSkill);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Pause_StopsTimeThenResumeOrBack()
    {
        StartBattle();
        Do("touch Main/BattleUI/shoot", "click Main/BattleUI/btnPause", "wait 10");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("PauseWinUI", Show());
        Assert.Single(Object.FindObjectsOfType<BattleAmmo>());
        Do("click Window/PauseWinUI/btnResume", "wait 6");
        Assert.Empty(Object.FindObjectsOfType<BattleAmmo>());
        Do("click Main/BattleUI/btnPause", "click Window/PauseWinUI/btnBack", "wait 1");
        Assert.Contains("scene Hitball_Main:", Show());
        Assert.Equal(1, Time.timeScale);
    }

    // Level 1, sub-level 2 is chapter 3: bomb1 sets off bomb2, whose blast reaches wood3.
    [Fact]
    public void BombChain_RemovesBombsAndPushesGoals()
    {
        StartBattle();
        ClearChapter();
        Do("touch Main/BattleUI/shoot");
        Contact("changjing/tank/paodanPos/1", "changjing/jiazi/3/bomb1");
        string s = Show();
        Assert.DoesNotContain("bomb", s);
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Effect_Bomb_explosion(Clone)"));
        Assert.True(Scene("changjing/jiazi/3/wood3").GetComponent<Rigidbody>().velocity.x > 0);
    }

    // The test panel's chapter 2 holds a glass goal and a gate (kqq), which the next shot clears.
    [Fact]
    public void ShotClearsGate_ShellBreaksGlass()
    {
        HitBall.GameTest.isEnabled = true;
        HitBall.GameTest.SaveSelectedChapter(true, 2);
        StartBattle();
        Scene("changjing/jiazi/2/kqq");
        Do("touch Main/BattleUI/shoot");
        Assert.DoesNotContain("kqq", Show());
        Contact("changjing/tank/paodanPos/1", "changjing/jiazi/2/glass2");
        Assert.False(Scene("changjing/jiazi/2/glass2").GetComponent<MeshRenderer>().enabled);
        Assert.Contains("Effect_Glass_break(Clone)", Show());
        Do("wait 0.5");
        Assert.DoesNotContain("glass2", Show());
    }

    [Theory]
    [InlineData(2, "Effect_Ammo_2_explosion(Clone)")]
    [InlineData(4, "4/2")]
    [InlineData(5, "Effect_Ammo_5_dis2(Clone)")]
    public void Shells245(int ammo, string seen)
    {
        PlayerPaoDan.inst.usingPaoDanId = ammo;
        StartBattle();
        Do("touch Main/BattleUI/shoot");
        if (ammo == 4)
        {
            // Two bodies joined, each with its shell behaviour, spinning about their middle.
            Transform a = Scene("changjing/tank/paodanPos/4/1").transform, b = Scene("changjing/tank/paodanPos/" + seen).transform;
            Assert.NotNull(a.GetComponent<FixedJoint>());
            Assert.NotNull(b.GetComponent<BattleAmmo>());
            Assert.NotEqual(0f, a.localPosition.y);
            Assert.Equal(-a.localPosition.y, b.localPosition.y, 3);
            return;
        }
        Contact("changjing/tank/paodanPos/" + ammo, "changjing/jiazi/1/wood1");
        Assert.Empty(Object.FindObjectsOfType<BattleAmmo>());
        Assert.Contains(seen, Show());
        Do("wait 1");
        Assert.Equal(ammo == 5, !Show().Contains("wood1"));
    }

    // Level 1 has fixed chapters (+2 shells, no perfect streak); later levels draw one of the
    // sub-level's chapters; the test panel's choice wins over both and keeps the chapter's shells.
    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 0)]
    [InlineData(0, 8)]
    public void ChapterChoice(int finished, int panelChapter)
    {
        PlayerData.me.finishChapter = finished;
        HitBall.GameTest.isEnabled = true;
        HitBall.GameTest.SaveSelectedChapter(panelChapter > 0, panelChapter);
        Random.InitState(7);
        StartBattle();
        int[] fixedIds = { 1, 3, 5, 7, 9 };
        for (int sub = 1; sub <= 5; sub++)
        {
            Ctrl.LoadChapter(sub);
            GameHost.Run(0.1f);
            DOChapter c = DataConfig.GetChapter(ChapterId());
            if (panelChapter > 0)
            {
                Assert.Equal(panelChapter, c.id);
            }
            else if (finished == 0)
            {
                Assert.Equal(fixedIds[sub - 1], c.id);
            }
            else
            {
                Assert.Equal(sub, c.sub_level);
            }
            Assert.Equal(c.fire_count + (finished == 0 && panelChapter == 0 ? 2 : 0), Ctrl.ammoTotal);
        }
    }

    // Two perfect levels (no fail, no video skill) take 2 shells from each chapter of the next, to
    // no fewer than 4.
    [Fact]
    public void PerfectStreak_TwoPerfectLevelsCutShellsWithFloorOfFour()
    {
        PlayerData.me.finishChapter = 1;
        for (int level = 2; level <= 3; level++)
        {
            StartBattle();
            for (int sub = 1; sub <= 5; sub++)
            {
                Assert.Equal(DataConfig.GetChapter(ChapterId()).fire_count, Ctrl.ammoTotal);
                ClearChapter();
            }
            if (Show().Contains("NewLvChengWinUI"))
            {
                Do("click Window/NewLvChengWinUI/btnOK", "wait 1");
            }
            Do("click Window/BattleResultSuccWinUI/btnGet", "wait 1", "click Window/CongratulationWinUI/btnOK", "wait 2");
        }
        // Sub-level 1 draws chapter 1 or 2 (3 or 4 shells): cut to the floor of 4.
        StartBattle();
        Assert.Equal(4, Ctrl.ammoTotal);
        LoadChapter8();
        Assert.Equal(6, Ctrl.ammoTotal);
    }

    // A full streak is lost by a fail, a video skill, or leaving the battle.
    [Theory]
    [InlineData("fail")]
    [InlineData("video")]
    [InlineData("exit")]
    public void PerfectStreak_EndsOnFailVideoSkillOrExit(string how)
    {
        PlayerData.me.finishChapter = 1;
        StartBattle();
        Ctrl.checkPerffectWhileResult();
        Ctrl.checkPerffectWhileResult();
        if (how == "fail")
        {
            ShootAll();
            Do("wait 4", "click Window/BattleResultFuhuoWinUI/btnPlay", "wait 2");
        }
        else if (how == "video")
        {
            Do("click Main/BattleUI/btnSkill", "wait 2");
        }
        else
        {
            Do("click Main/BattleUI/btnPause", "click Window/PauseWinUI/btnBack", "wait 1");
            StartBattle();
        }
        LoadChapter8();
        Assert.Equal(8, Ctrl.ammoTotal);
    }

    // Shells left at a clear give 10 energy each, at most 25 a clear; 100 fills the bar.
    [Theory]
    [InlineData(4, 1, "energy [image] fill=0.1\n")]
    [InlineData(1, 1, "energy [image] fill=0.25\n")]
    [InlineData(1, 4, "energy [image]\n")]
    public void SkillEnergy_FromShellsLeft(int shots, int clears, string energy)
    {
        StartBattle();
        for (int i = 0; i < clears; i++)
        {
            ClearChapter(shots);
        }
        string s = Show().Replace("\r", "");
        Assert.Contains(energy, s);
        Assert.Equal(clears == 4, !s.Contains("dark [image]"));
    }

    // Success comes checkSuccWait (1 s) after the last goal is gone; failure only once no shell is
    // left or flying for checkFailWait (4 s).
    [Fact]
    public void ChapterDecisionTiming()
    {
        StartBattle();
        ShootAll();
        Do("wait 2.5");
        Assert.DoesNotContain("BattleResultFuhuoWinUI", Show());
        Do("wait 1");
        Assert.Contains("BattleResultFuhuoWinUI", Show());
        Do("click Window/BattleResultFuhuoWinUI/btnPlay", "wait 2");
        DropGoals();
        Do("wait 2");
        Assert.Contains("Effect_Victory(Clone)", Show());
        Assert.DoesNotContain("BattleResultGuliWinUI", Show());
        Do("wait 1");
        Assert.Contains("BattleResultGuliWinUI", Show());
    }
}
