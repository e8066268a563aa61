using System;
using System.Collections.Generic;

namespace HitBall
{
    /// <summary>
    /// The player's state: gold, diamonds, level, the tank grid and its income. Every change is
    /// saved through GameData at once and announced by an event.
    /// </summary>
    public class PlayerData
    {
        public static PlayerData me { get; private set; }

        // Reads the whole player state from the prefs again, this and every sibling singleton.
        public static void Init()
        {
            me = new PlayerData();
            PlayerPaoDan.inst = new PlayerPaoDan();
            PlayerLvCheng.inst = new PlayerLvCheng();
            PlayerGuide.inst = new PlayerGuide();
            PlayerSignIn.inst = new PlayerSignIn();
            PlayerChouJiang.inst = new PlayerChouJiang();
            PlayerFreeDiamond.inst = new PlayerFreeDiamond();
            PlayerFreeGold.inst = new PlayerFreeGold();
            PlayerFreeTank.inst = new PlayerFreeTank();
            ItemBuffShouYi.inst = new ItemBuffShouYi();
            ItemBuffZengYi.inst = new ItemBuffZengYi();
        }

        public LargeNum gold { get; private set; }
        public LargeNum diamond { get; private set; }
        public int level { get; private set; }
        public int exp { get; private set; }
        public int planeCount { get; private set; }
        // The best tank made so far by merging.
        public int unlockTankId { get; private set; }
        // A tank lent by a video for the next battle, -1 for none.
        public int usingTankId_AD = -1;
        // False until the offline reward has read the last online time (and again after a focus
        // loss); while false the online time is not recorded.
        public bool haveGetOnlineTimeOnStart;

        PlayerTank[] planes = new PlayerTank[DataConfig.PLANE_COUNT_MAX + 1];
        // Given tanks waiting for an empty plane.
        List<PlayerTank> pending = new List<PlayerTank>();
        DateTime lastOnline;
        int _finishChapter, _usingTankId, _priceLevel, _shouYiLevel;

        PlayerData()
        {
            gold = new LargeNum(GameData.GetString("gold", DataConfig.GOLD_START.ToString()));
            diamond = new LargeNum(GameData.GetString("diamond", DataConfig.DIAMOND_START.ToString()));
            level = GameData.GetInt("level", 1);
            exp = GameData.GetInt("exp");
            planeCount = GameData.GetInt("plane_count", DataConfig.PLANE_COUNT_START);
            unlockTankId = GameData.GetInt("unlock_tank", 1);
            _usingTankId = GameData.GetInt("using_tank", 1);
            _finishChapter = GameData.GetInt("finish_chapter");
            _priceLevel = GameData.GetInt("buff_price");
            _shouYiLevel = GameData.GetInt("buff_shouyi");
            // A new player starts with two tanks 1, ready to merge.
            string[] grid = GameData.GetString("planes", "1,1").Split(',');
            for (int i = 0; i < grid.Length && i + 1 < planes.Length; i++)
            {
                planes[i + 1] = ParseTank(grid[i]);
            }
            foreach (string s in GameData.GetString("pending").Split(','))
            {
                PlayerTank t = ParseTank(s);
                if (t != null)
                {
                    pending.Add(t);
                }
            }
            long ticks;
            lastOnline = long.TryParse(GameData.GetString("online_time"), out ticks) ? new DateTime(ticks) : DateTime.Now;
        }

        static void Dispatch(string name, object data = null)
        {
            EventManager.GetInstance.DispatchEvent(name, data);
        }

        public void AddGold(ulong n) { AddGold(new LargeNum(n)); }
        public void AddGold(LargeNum n) { gold.Add(n); SaveMoney(); }
        public void DelGold(ulong n) { gold.Sub(new LargeNum(n)); SaveMoney(); }
        public void AddDiamond(ulong n) { AddDiamond(new LargeNum(n)); }
        public void AddDiamond(LargeNum n) { diamond.Add(n); SaveMoney(); }
        public void DelDiamond(ulong n) { diamond.Sub(new LargeNum(n)); SaveMoney(); }

        void SaveMoney()
        {
            GameData.SetString("gold", gold.ToString());
            GameData.SetString("diamond", diamond.ToString());
            Dispatch("PLAYER_INFO_UPDATED");
        }

        // Income multiplier: 1, plus the bought income buff level, plus the income item while on.
        public float rateShouYi
        {
            get
            {
                var buff = DataConfig.GetTankShouYiBuff(_shouYiLevel);
                var item = ItemBuffShouYi.inst;
                return 1f + (buff != null ? buff.rate : 0f) + (item.actived ? item.rate : 0f);
            }
        }

        // Production speed: the speed item makes every tank pay rateZengYi times as often.
        public float GetRateIncome()
        {
            return ItemBuffZengYi.inst.actived ? ItemBuffZengYi.inst.rateZengYi : 1f;
        }

        public float GetIncomePerSeconds()
        {
            return BaseOutput() * rateShouYi * GetRateIncome();
        }

        // Gold per second of the open tanks on the grid, without any rate.
        public uint GetAllTankBaseOutput()
        {
            return (uint)Math.Round(BaseOutput());
        }

        float BaseOutput()
        {
            float sum = 0;
            for (int p = 1; p <= planeCount; p++)
            {
                var t = planes[p];
                if (t != null && t.state == TankState.Normal && t.tank != null)
                {
                    sum += t.tank.output_gold / t.tank.output_interval;
                }
            }
            return sum;
        }

        // A time item pays its hours of the grid's base income.
        public ulong CalcTimeItemGold(int id)
        {
            var item = DataConfig.GetTimeItem(id);
            return item == null ? 0 : (ulong)GetAllTankBaseOutput() * 3600UL * (ulong)item.hours;
        }

        public int tankBuffPriceLevel
        {
            get { return _priceLevel; }
            set
            {
                _priceLevel = value;
                GameData.SetInt("buff_price", value);
                Dispatch("ITEM_BUFF_PRICE_BUYED");
            }
        }

        public int tankBuffShouYiLevel
        {
            get { return _shouYiLevel; }
            set
            {
                _shouYiLevel = value;
                GameData.SetInt("buff_shouyi", value);
                Dispatch("PLAYER_INFO_UPDATED");
            }
        }

        public int expNextLevel
        {
            get
            {
                var row = DataConfig.GetLevel(level);
                return row != null ? row.exp : 0;
            }
        }

        // A merge gives the new tank's id as exp; enough exp (with a next level in the table)
        // raises the level once and pays that level's rewards.
        void AddExp(int n)
        {
            exp += n;
            var next = DataConfig.GetLevel(level + 1);
            bool up = next != null && exp >= expNextLevel;
            if (up)
            {
                exp -= expNextLevel;
                level++;
                GameData.SetInt("level", level);
                int count = Math.Min(DataConfig.PLANE_COUNT_MAX, planeCount + next.reward_plane);
                if (count != planeCount)
                {
                    planeCount = count;
                    GameData.SetInt("plane_count", planeCount);
                    Dispatch("PLAYER_PlANE_COUNT_UPDATED");
                    Dispatch("PLANER_TANK_UPDATED");
                }
                gold.Add(next.reward_coin);
                diamond.Add(next.reward_diamond);
            }
            GameData.SetInt("exp", exp);
            SaveMoney();
            if (up)
            {
                Dispatch("PLAYER_LEVEL_UP");
            }
        }

        static PlayerTank ParseTank(string s)
        {
            string[] a = s.Split(':');
            int id;
            if (!int.TryParse(a[0], out id) || id <= 0)
            {
                return null;
            }
            return new PlayerTank(id, a.Length > 1 ? (TankState)int.Parse(a[1]) : TankState.Normal, a.Length > 2 ? int.Parse(a[2]) : 0);
        }

        static string FormatTank(PlayerTank t)
        {
            return t == null ? "0" : t.tankId + ":" + (int)t.state + ":" + t.unlockSeconds;
        }

        // The grid is saved as one string, a "id:state:seconds" entry per plane ("0" empty).
        void SaveTanks()
        {
            var list = new List<string>();
            for (int i = 1; i < planes.Length; i++)
            {
                list.Add(FormatTank(planes[i]));
            }
            GameData.SetString("planes", string.Join(",", list));
            GameData.SetString("pending", string.Join(",", pending.ConvertAll(FormatTank)));
        }

        void GridChanged()
        {
            SaveTanks();
            Dispatch("PLANER_TANK_UPDATED");
        }

        public PlayerTank GetTankByPlaneId(int planeId)
        {
            return planeId >= 1 && planeId <= planeCount ? planes[planeId] : null;
        }

        int EmptyPlane()
        {
            for (int i = 1; i <= planeCount; i++)
            {
                if (planes[i] == null)
                {
                    return i;
                }
            }
            return 0;
        }

        public bool HaveEmptyPlane()
        {
            return EmptyPlane() > 0;
        }

        // Puts a tank on the first empty plane; a box opens by itself after TANK_UNBOX_SECONDS.
        // With the grid full it is lost, or with keepIfFull it waits for a free plane.
        public bool AddTank(int tankId, TankState state = TankState.Normal, bool keepIfFull = false)
        {
            if (DataConfig.GetTank(tankId) == null)
            {
                return false;
            }
            var t = new PlayerTank(tankId, state, state == TankState.Normal ? 0 : DataConfig.TANK_UNBOX_SECONDS);
            int p = EmptyPlane();
            if (p == 0)
            {
                if (keepIfFull)
                {
                    pending.Add(t);
                    SaveTanks();
                }
                return false;
            }
            planes[p] = t;
            GridChanged();
            return true;
        }

        // Drag result: a move to an empty plane, a merge of two equal open tanks into the next id
        // at the target, or a swap.
        public void MoveTank(int from, int to)
        {
            PlayerTank a = GetTankByPlaneId(from), b = GetTankByPlaneId(to);
            if (a == null || from == to || to < 1 || to > planeCount)
            {
                return;
            }
            if (b != null && a.tankId == b.tankId && a.tankId < DataConfig.TANK_ID_MAX
                && a.state == TankState.Normal && b.state == TankState.Normal)
            {
                int id = a.tankId + 1;
                planes[from] = null;
                planes[to] = new PlayerTank(id, TankState.Normal, 0);
                GridChanged();
                if (id > unlockTankId)
                {
                    unlockTankId = id;
                    GameData.SetInt("unlock_tank", id);
                    usingTankId = id;
                    Dispatch("PLAYER_UNLOCK_TANK", id);
                }
                AddExp(id);
                return;
            }
            planes[from] = b;
            planes[to] = a;
            GridChanged();
        }

        public void UnboxTank(int planeId)
        {
            var t = GetTankByPlaneId(planeId);
            if (t == null || t.state == TankState.Normal)
            {
                return;
            }
            t.state = TankState.Normal;
            t.unlockSeconds = 0;
            t.outputTime = 0;
            GridChanged();
        }

        // True when the tank may go without asking: not the best tank and not the last open one.
        public bool CanSellTank(int tankId)
        {
            int open = 0;
            for (int p = 1; p <= planeCount; p++)
            {
                if (planes[p] != null && planes[p].state == TankState.Normal)
                {
                    open++;
                }
            }
            return tankId < unlockTankId && open > 1;
        }

        // Empties the plane and pays SELL_RATE of the tank's gold price; returns the gold paid.
        public ulong SellTank(int planeId, bool notify)
        {
            var t = GetTankByPlaneId(planeId);
            if (t == null)
            {
                return 0;
            }
            ulong value = t.tank != null ? (ulong)(t.tank.buy_gold * DataConfig.SELL_RATE) : 0;
            planes[planeId] = null;
            SaveTanks();
            AddGold(value);
            if (notify)
            {
                Dispatch("PLANER_TANK_UPDATED");
            }
            return value;
        }

        public int finishChapter
        {
            get { return _finishChapter; }
            set
            {
                _finishChapter = value;
                GameData.SetInt("finish_chapter", value);
            }
        }

        public int usingTankId
        {
            get { return _usingTankId; }
            set
            {
                _usingTankId = value;
                GameData.SetInt("using_tank", value);
                Dispatch("PLAYER_USING_TANK_UPDATED");
            }
        }

        public void ClearUsingTankId_AD()
        {
            usingTankId_AD = -1;
        }

        // The online time saved before this start (or before the focus loss); reading it starts
        // the recording again.
        public DateTime getLastOnlineTime()
        {
            DateTime t = lastOnline;
            haveGetOnlineTimeOnStart = true;
            SaveOnlineTime();
            return t;
        }

        void SaveOnlineTime()
        {
            lastOnline = DateTime.Now;
            GameData.SetString("online_time", lastOnline.Ticks.ToString());
        }

        // Every 0.1 s: each open tank pays its output on its interval (sped up by the speed item,
        // times rateShouYi), the item buffs count down, a waiting tank takes a free plane, and the
        // online time is recorded.
        public void procTime100ms()
        {
            float step = 0.1f * GetRateIncome();
            float rate = rateShouYi;
            ulong total = 0;
            for (int p = 1; p <= planeCount; p++)
            {
                var t = planes[p];
                DOTank d = t != null && t.state == TankState.Normal ? t.tank : null;
                if (d == null)
                {
                    continue;
                }
                t.outputTime += step;
                if (t.outputTime >= d.output_interval)
                {
                    t.outputTime -= d.output_interval;
                    // The part of a gold piece that the rate adds is carried to the next output.
                    t.goldLeft += d.output_gold * (double)rate;
                    ulong g = (ulong)t.goldLeft;
                    t.goldLeft -= g;
                    total += g;
                    Dispatch("TANK_OUTPUT", new PlayerTankOutput { planeId = p, outputGold = g });
                }
            }
            if (total > 0)
            {
                AddGold(total);
            }
            ItemBuffShouYi.inst.Tick(0.1f);
            ItemBuffZengYi.inst.Tick(0.1f);
            if (pending.Count > 0 && HaveEmptyPlane())
            {
                planes[EmptyPlane()] = pending[0];
                pending.RemoveAt(0);
                GridChanged();
            }
            if (haveGetOnlineTimeOnStart)
            {
                SaveOnlineTime();
            }
        }

    }
}
