using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// A config row; every table is keyed by id.
    /// </summary>
    public class DORow
    {
        public int id;
    }

    public class DOTank : DORow
    {
        public string name;
        public string icon;
        public ulong buy_gold;
        public ulong buy_diamond;
        // While this is the best tank: the highest id sold for gold, for diamonds, the id that a
        // video gives free (0 none).
        public int unlock_buy_gold_level;
        public int unlock_buy_diamond_level;
        public int freeTank_video;
        // Diamonds given when a merge first makes this tank.
        public int freeDiamond_newTank;
        // Gold paid every output_interval seconds while on the grid.
        public ulong output_gold;
        public float output_interval;
    }

    public class DOAmmo : DORow
    {
        public string icon;
        public ulong unlock_ammo_diamond;
        public int unlock_ammo_chapter;
        public int unlock_ammo_tankLevel;
        public string name { get { return GameStrings.Get("ammoName" + id); } }
        public string desc { get { return GameStrings.Get("ammoDesc" + id); } }
    }

    public class DOLvCheng : DORow
    {
        public string icon;
        // Finished chapters needed; 0 means open from the start.
        public int unlock_chapter;
        public string name { get { return GameStrings.Get("mapName" + id); } }
    }

    public class DOChapter : DORow
    {
        public int fire_count;
        public int instance_positon;
        // The sub-level (1..5) this chapter may be drawn for.
        public int sub_level;
    }

    /// <summary>
    /// id is a level; chapters lists the fixed chapter id of each sub-level, e.g. "1,2,3,4,5".
    /// </summary>
    public class DOFixedChapter : DORow
    {
        public string chapters;
    }

    /// <summary>
    /// id is the player level; exp is what this level needs to reach the next, the rewards are
    /// paid on reaching this level.
    /// </summary>
    public class DOPlayerLevel : DORow
    {
        public int exp;
        public int reward_plane;
        public ulong reward_coin;
        public uint reward_diamond;
    }

    public class DOSignIn : DORow
    {
        public uint reward;
        // Diamonds given instead of reward when a video is watched.
        public uint freeMultiple_video;
    }

    public class DOItemTime : DORow
    {
        public string icon;
        // Hours of the grid's base income the item pays.
        public int hours;
        public ulong diamond_price;
        public string name { get { return string.Format(GameStrings.Get("fmtTimeItemName"), hours); } }
    }

    public class DOOfflineReward : DORow
    {
        public float min_time;
        public float max_time;
        public float revenue_multiple;
    }

    /// <summary>
    /// id is the lowest best tank id the row applies to (used up to the next row's id).
    /// </summary>
    public class DORandomTank : DORow
    {
        public int randomTank_rate_1;
        public int randomTank_level_1;
        public int randomTank_level_2;
    }

    /// <summary>
    /// Tank price buff level id: rate is the price multiplier.
    /// </summary>
    public class DOTankPriceBuff : DORow
    {
        public string icon;
        public ulong price;
        public float rate;
        public string name { get { return string.Format(GameStrings.Get("fmtBuffPriceName"), (1 - rate) * 100); } }
    }

    /// <summary>
    /// Tank income buff level id: rate is the income added (0.1 = +10%).
    /// </summary>
    public class DOTankShouYiBuff : DORow
    {
        public string icon;
        public ulong price;
        public float rate;
        public string name { get { return string.Format(GameStrings.Get("fmtBuffShouYiName"), rate * 100); } }
    }

    /// <summary>
    /// Game rules and the tables of Resources/HitballConfig.xml, loaded on first use: one element
    /// per row, the element name picks the table, attributes fill the row fields of that name.
    /// </summary>
    public static class DataConfig
    {
        public const int TANK_UNBOX_SECONDS = 10;
        public const int RANDOM_TANK_TIME_MIN = 20;
        public const int RANDOM_TANK_TIME_MAX = 40;
        public const int QUICK_BUY_TANK_LIMIT = 4;
        public const int TIME_ITEM_NEED_LEVEL = 6;
        public const int AIRDROP_NEED_LEVEL = 3;
        public static readonly bool needCheckPerffect = true;
        public const int AMMO_COUNT_FOR_PERFFECT = 2;
        public const int FIRE_COUNT_ADDITION_FIX_CHAPTER = 2;
        public const int ENERGY_EVERY_AMMO = 10;
        public const ulong DIAMOND_CHAPTER_FINISHED = 10;
        // Seconds to the airdrop's next flight, by number of taps so far: after a tap, or after a
        // flight left untapped.
        public static readonly float[] appearIntervals = { 60, 120, 180, 300 };
        public static readonly float[] appearAgains = { 30, 60, 90, 120 };
        public const int PLANE_COUNT_START = 4;
        public const int PLANE_COUNT_MAX = 12;
        public const ulong GOLD_START = 500;
        public const ulong DIAMOND_START = 50;
        // Part of a tank's gold price paid back when it is sold.
        public const float SELL_RATE = 0.5f;
        // Each gold purchase of a tank raises its next price by this factor.
        public const double TANK_PRICE_GROWTH = 1.1;
        public const int CHOUJIANG_FREE_TIMES = 3;

        static readonly Dictionary<string, Type> rowTypes = new Dictionary<string, Type>
        {
            { "tank", typeof(DOTank) }, { "ammo", typeof(DOAmmo) }, { "map", typeof(DOLvCheng) },
            { "chapter", typeof(DOChapter) }, { "fixed", typeof(DOFixedChapter) },
            { "level", typeof(DOPlayerLevel) }, { "sign", typeof(DOSignIn) }, { "time", typeof(DOItemTime) },
            { "offline", typeof(DOOfflineReward) }, { "random", typeof(DORandomTank) },
            { "buff_price", typeof(DOTankPriceBuff) }, { "buff_shouyi", typeof(DOTankShouYiBuff) },
        };

        static Dictionary<Type, SortedDictionary<int, DORow>> tables;

        static SortedDictionary<int, DORow> Table<T>()
        {
            if (tables == null)
            {
                Load();
            }
            return tables[typeof(T)];
        }

        static void Load()
        {
            var all = new Dictionary<Type, SortedDictionary<int, DORow>>();
            foreach (Type t in rowTypes.Values)
            {
                all[t] = new SortedDictionary<int, DORow>();
            }
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.LoadXml(Resources.Load<TextAsset>("HitballConfig").text);
            foreach (XmlNode node in xd.DocumentElement.ChildNodes)
            {
                Type type;
                if (node.NodeType != XmlNodeType.Element || !rowTypes.TryGetValue(node.Name, out type))
                {
                    continue;
                }
                DORow row = (DORow)Activator.CreateInstance(type);
                foreach (XmlAttribute a in node.Attributes)
                {
                    var f = type.GetField(a.Name);
                    if (f != null)
                    {
                        f.SetValue(row, Convert.ChangeType(a.Value, f.FieldType, CultureInfo.InvariantCulture));
                    }
                }
                all[type][row.id] = row;
            }
            tables = all;
        }

        static T Get<T>(int id) where T : DORow
        {
            DORow row;
            return Table<T>().TryGetValue(id, out row) ? (T)row : null;
        }

        public static int TANK_COUNT { get { return Table<DOTank>().Count; } }
        public static int TANK_ID_MAX { get { return TANK_COUNT; } }
        public static int AMMO_COUNT { get { return Table<DOAmmo>().Count; } }
        public static int LV_CHENG_COUNT { get { return Table<DOLvCheng>().Count; } }
        public static int CHAPTER_COUNT { get { return Table<DOChapter>().Count; } }
        public static int TIME_ITEM_COUNT { get { return Table<DOItemTime>().Count; } }
        public static int OFFLINE_REWARD_COUNT { get { return Table<DOOfflineReward>().Count; } }
        public static int SIGN_IN_DAYS { get { return Table<DOSignIn>().Count; } }

        public static DOTank GetTank(int id) { return Get<DOTank>(id); }
        public static DOAmmo GetAmmo(int id) { return Get<DOAmmo>(id); }
        public static DOLvCheng GetLvCheng(int id) { return Get<DOLvCheng>(id); }
        public static DOChapter GetChapter(int id) { return Get<DOChapter>(id); }
        public static DOPlayerLevel GetLevel(int level) { return Get<DOPlayerLevel>(level); }
        public static DOSignIn GetSignIn(int day) { return Get<DOSignIn>(day); }
        public static DOItemTime GetTimeItem(int id) { return Get<DOItemTime>(id); }
        public static DOOfflineReward GetOfflineReward(int id) { return Get<DOOfflineReward>(id); }
        public static DOTankPriceBuff GetTankPriceBuff(int level) { return Get<DOTankPriceBuff>(level); }
        public static DOTankShouYiBuff GetTankShouYiBuff(int level) { return Get<DOTankShouYiBuff>(level); }

        // The row for the highest id not above unlockTankId.
        public static DORandomTank GetRandomTank(int unlockTankId)
        {
            DORandomTank found = null;
            foreach (var kv in Table<DORandomTank>())
            {
                if (kv.Key <= unlockTankId)
                {
                    found = (DORandomTank)kv.Value;
                }
            }
            return found;
        }

        // 0..100 for a progress bar: the tank's place among all tanks.
        public static float GetTankPower(int id)
        {
            return 100f * id / TANK_COUNT;
        }

        // The fixed chapter of a level's sub-level, or 0 when the level has none.
        public static int GetFixedChapterId(int level, int subLevel)
        {
            var row = Get<DOFixedChapter>(level);
            if (row == null)
            {
                return 0;
            }
            string[] ids = row.chapters.Split(',');
            return subLevel >= 1 && subLevel <= ids.Length ? int.Parse(ids[subLevel - 1]) : 0;
        }

        public static List<int> GetChaptersOfLevel(int subLevel)
        {
            var list = new List<int>();
            foreach (DOChapter c in Table<DOChapter>().Values)
            {
                if (c.sub_level == subLevel)
                {
                    list.Add(c.id);
                }
            }
            return list;
        }
    }
}
