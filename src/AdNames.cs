/*
 * Maps each ad slot to the fixed placement key string handed to the ad components, grouped into
 * rewarded video, interstitial, native and banner slots. Every video constant here is also a key
 * in the event table GameTJ builds with Dictionary.Add, so two video constants sharing one value
 * would make that table's construction throw.
 */
using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// 广告位名称定义类
    /// </summary>
    public class AdNames
    {
        /// <summary>
        /// 视频广告
        /// </summary>
        //签到立即翻倍
        public const string VIDEO_SIGN_DOUBLE = "sign_mfzs";
        /// <summary>
        /// Video placement keys follow a "&lt;slot&gt;_mfzs" pattern, while the interstitial keys
        /// further down use bare names such as "level_fail".
        /// </summary>
        public const string VIDEO_CHOUJIANG_FREE = "rotary_mfzs";
        public const string VIDEO_AIRDROP_FREE = "buff_mfzs";
        //领取新场景 
        public const string VIDEO_LVCHENG_FREE_USE = "home_mfzs";
        public const string VIDEO_SPEED = "fast_mfzs";
        public const string VIDEO_TANK_FREE_LEVEL_UP = "level_up_mfzs";
        public const string VIDEO_FREE_GOLD = "goal_mfzs";
        public const string VIDEO_FREE_TANK = "tank_mfzs";
        public const string VIDEO_FREE_DIAMOND = "gift_mfzs";
        /// <summary>
        /// This video key has no _mfzs suffix, unlike the other video keys; the string itself is
        /// what GameTJ looks up, so changing it changes which analytics event it maps to.
        /// </summary>
        public const string VIDEO_TANK_FREE_USE = "skin";
        public const string VIDEO_AMMO_FREE_USE = "box_mfzs";
        public const string VIDEO_FREE_SKILL = "dj_mfzs";
        public const string VIDEO_BATTLE_FAIL = "level_fail_mfzs";
        public const string VIDEO_OFFLINE_REWARD = "double_mfzs";
        public const string VIDEO_BATTLE_SUCC = "level_win_mfzs";
        /// <summary>
        /// 插屏广告
        /// </summary>
        public const string PLAQUE_LEVEL_FAIL = "level_fail";
        public const string PLAQUE_LEVEL_WIN = "level_win";
        public const string PLAQUE_EXIT_GAME = "exit_game";
        public const string PLAQUE_PAUSE_GAME = "pause";
        /// <summary>
        /// 原生广告
        /// </summary>
        public const string YUANS_BATTLE_RESULT = "yuans";
        /// <summary>
        /// banner广告
        /// </summary>
        public const string BANNER_BANNER = "banner";
    }
}
