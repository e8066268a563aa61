using System;
using System.Collections.Generic;
using System.Globalization;

namespace HitBall
{
    /// <summary>
    /// A count kept in the prefs for the current calendar day; it reads 0 on another day.
    /// </summary>
    class DailyCount
    {
        readonly string key;

        public DailyCount(string key)
        {
            this.key = key;
        }

        public static string Today
        {
            get { return DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture); }
        }

        public int value
        {
            get { return GameData.GetString(key + "_day") == Today ? GameData.GetInt(key) : 0; }
            set
            {
                GameData.SetString(key + "_day", Today);
                GameData.SetInt(key, value);
            }
        }
    }

    /// <summary>
    /// Shells: shell 1 is free, the others are bought with diamonds once a chapter and a tank
    /// level are reached.
    /// </summary>
    public class PlayerPaoDan
    {
        public class Info
        {
            public int id;
            public DOAmmo paoDan;
            public bool isLocked;
        }

        public static PlayerPaoDan inst { get; internal set; }

        public List<Info> infos = new List<Info>();
        // A shell lent by a video for the next battle, -1 for none.
        public int usingPaoDanId_AD = -1;

        public PlayerPaoDan()
        {
            for (int i = 1; i <= DataConfig.AMMO_COUNT; i++)
            {
                var a = DataConfig.GetAmmo(i);
                infos.Add(new Info { id = i, paoDan = a, isLocked = !GameData.GetBool("ammo_unlocked_" + i, a.unlock_ammo_diamond == 0) });
            }
        }

        public int usingPaoDanId
        {
            get { return GameData.GetInt("ammo_using", 1); }
            set { GameData.SetInt("ammo_using", value); }
        }

        public void ClearPaoDan_AD()
        {
            usingPaoDanId_AD = -1;
        }

        public Info GetInfo(int id)
        {
            return infos.Find(i => i.id == id);
        }

        public bool IsCanUnlock(Info info)
        {
            var p = PlayerData.me;
            var a = info.paoDan;
            return info.isLocked && p.finishChapter >= a.unlock_ammo_chapter && p.unlockTankId >= a.unlock_ammo_tankLevel
                && !p.diamond.LitterThan(a.unlock_ammo_diamond);
        }

        public void DoUnlock(int id)
        {
            var info = GetInfo(id);
            if (info != null)
            {
                info.isLocked = false;
                GameData.SetBool("ammo_unlocked_" + id, true);
            }
        }

        // The first shell that can be unlocked now and was not yet told about.
        public Info GetTipCanUnlock()
        {
            return infos.Find(i => IsCanUnlock(i) && !GameData.GetBool("ammo_tip_" + i.id));
        }

        public void DoGiveTip(int id)
        {
            GameData.SetBool("ammo_tip_" + id, true);
        }
    }

    /// <summary>
    /// Battle maps, each open from its unlock_chapter finished chapters.
    /// </summary>
    public class PlayerLvCheng
    {
        public class Info
        {
            public int id;
            public DOLvCheng lvCheng;
            public bool isLocked { get { return PlayerData.me.finishChapter < lvCheng.unlock_chapter; } }
        }

        public static PlayerLvCheng inst { get; internal set; }

        public List<Info> infos = new List<Info>();
        // A map lent by a video for the next battle, -1 for none.
        public int usingId_AD = -1;

        public PlayerLvCheng()
        {
            for (int i = 1; i <= DataConfig.LV_CHENG_COUNT; i++)
            {
                infos.Add(new Info { id = i, lvCheng = DataConfig.GetLvCheng(i) });
            }
        }

        public int usingId
        {
            get { return GameData.GetInt("map_using", 1); }
            set { GameData.SetInt("map_using", value); }
        }

        public bool isRandom
        {
            get { return GameData.GetBool("map_random"); }
            set { GameData.SetBool("map_random", value); }
        }

        public List<int> GetAllUnlock()
        {
            return infos.FindAll(i => !i.isLocked).ConvertAll(i => i.id);
        }

        public void ClearUsingId_AD()
        {
            usingId_AD = -1;
        }

        // The first map opened by finished chapters that was not yet told about.
        public Info GetTipUnlock()
        {
            return infos.Find(i => !i.isLocked && i.lvCheng.unlock_chapter > 0 && !GameData.GetBool("map_tip_" + i.id));
        }

        public void DoGiveTip(int id)
        {
            GameData.SetBool("map_tip_" + id, true);
        }
    }

    /// <summary>
    /// Guides 1-4 on the main screen, in order, and guide 5 in battle.
    /// </summary>
    public class PlayerGuide
    {
        const int MAIN_GUIDES = 4;
        public const int BATTLE_GUIDE = 5;

        public static PlayerGuide inst { get; internal set; }

        public bool isGuideDone(int id)
        {
            return GameData.GetBool("guide_" + id);
        }

        public void SetGuideDone(int id)
        {
            GameData.SetBool("guide_" + id, true);
        }

        public int GetNextGuideMain()
        {
            for (int i = 1; i <= MAIN_GUIDES; i++)
            {
                if (!isGuideDone(i))
                {
                    return i;
                }
            }
            return 0;
        }

        public int GetNextGuideBattle()
        {
            return isGuideDone(BATTLE_GUIDE) ? 0 : BATTLE_GUIDE;
        }
    }

    /// <summary>
    /// One sign-in per calendar day; after the last day of the table the cycle restarts.
    /// </summary>
    public class PlayerSignIn
    {
        public static PlayerSignIn inst { get; internal set; }

        public bool signedToday
        {
            get { return GameData.GetString("sign_day") == DailyCount.Today; }
        }

        public int signedDayCount
        {
            get
            {
                int n = GameData.GetInt("sign_count");
                return !signedToday && n >= DataConfig.SIGN_IN_DAYS ? 0 : n;
            }
        }

        public void DoSignIn()
        {
            if (signedToday)
            {
                return;
            }
            GameData.SetInt("sign_count", signedDayCount + 1);
            GameData.SetString("sign_day", DailyCount.Today);
        }
    }

    /// <summary>
    /// Lottery: CHOUJIANG_FREE_TIMES free spins a day, plus one per watched video.
    /// </summary>
    public class PlayerChouJiang
    {
        public static PlayerChouJiang inst { get; internal set; }

        DailyCount used = new DailyCount("choujiang_used");
        DailyCount fromAd = new DailyCount("choujiang_ad");

        // Spins left today; timeToReset is the time until midnight, when they are given again.
        public int GetTimesInfo(out TimeSpan timeToReset)
        {
            timeToReset = DateTime.Today.AddDays(1) - DateTime.Now;
            return Math.Max(0, DataConfig.CHOUJIANG_FREE_TIMES + fromAd.value - used.value);
        }

        public void DoChouJiang()
        {
            used.value++;
        }

        public void DoAddTimeFromPlayAd()
        {
            fromAd.value++;
        }
    }

    /// <summary>
    /// Free gold by video, TIMES a day: SECONDS of the grid's base income, at least 100 per level.
    /// </summary>
    public class PlayerFreeGold
    {
        const int TIMES = 3;
        const ulong SECONDS = 600;

        public static PlayerFreeGold inst { get; internal set; }

        DailyCount used = new DailyCount("free_gold");

        public ulong GetAmount()
        {
            var p = PlayerData.me;
            return used.value >= TIMES ? 0 : Math.Max(p.GetAllTankBaseOutput() * SECONDS, 100UL * (ulong)p.level);
        }

        public void DoGet()
        {
            used.value++;
        }
    }

    /// <summary>
    /// Free diamonds by video, TIMES a day, more with the level.
    /// </summary>
    public class PlayerFreeDiamond
    {
        const int TIMES = 3;

        public static PlayerFreeDiamond inst { get; internal set; }

        DailyCount used = new DailyCount("free_diamond");

        public ulong GetAmount()
        {
            return used.value >= TIMES ? 0 : 10UL + 2UL * (ulong)PlayerData.me.level;
        }

        public void DoGet()
        {
            used.value++;
        }
    }

    /// <summary>
    /// One free tank by video a day.
    /// </summary>
    public class PlayerFreeTank
    {
        public static PlayerFreeTank inst { get; internal set; }

        DailyCount used = new DailyCount("free_tank");

        public bool isLocked()
        {
            return used.value >= 1;
        }

        public void DoGet()
        {
            used.value++;
        }
    }
}
