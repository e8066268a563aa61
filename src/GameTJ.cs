/*
 * Static analytics wrappers: video ad reports translate an ad placement key into an event label
 * and send it through ADManager's custom events, while chapter and level reports use the current
 * chapter id or a built level name. Chapter_Enter must be called before Chapter_Fail or
 * Chapter_Succ, since those report whatever id was last entered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HitBall
{
    public class GameTJ
    {
        /// <summary>
        /// Filled once by the static constructor; placement keys with no entry report an empty
        /// label.
        /// </summary>
        private static Dictionary<string/*ad name*/, string/*event name*/> videoAdEvents;

        static GameTJ()
        {
            videoAdEvents = new Dictionary<string, string>();
            initVideoAdEvents();
        }

        private static void initVideoAdEvents()
        {
            // Add throws on a duplicate key, so every video placement value in AdNames must stay
            // distinct.
            videoAdEvents.Clear();
            videoAdEvents.Add(AdNames.VIDEO_SIGN_DOUBLE, "xxtk_AD_sign");
            videoAdEvents.Add(AdNames.VIDEO_CHOUJIANG_FREE, "xxtk_AD_rotary");
            videoAdEvents.Add(AdNames.VIDEO_AIRDROP_FREE, "xxtk_AD_buff");
            videoAdEvents.Add(AdNames.VIDEO_LVCHENG_FREE_USE, "xxtk_AD_home");
            videoAdEvents.Add(AdNames.VIDEO_SPEED, "xxtk_AD_fast");
            videoAdEvents.Add(AdNames.VIDEO_TANK_FREE_LEVEL_UP, "xxtk_AD_level_up");
            videoAdEvents.Add(AdNames.VIDEO_FREE_GOLD, "xxtk_AD_goal");
            videoAdEvents.Add(AdNames.VIDEO_FREE_TANK, "xxtk_AD_tank");
            videoAdEvents.Add(AdNames.VIDEO_FREE_DIAMOND, "xxtk_AD_gift");
            videoAdEvents.Add(AdNames.VIDEO_TANK_FREE_USE, "xxtk_AD_skin");
            videoAdEvents.Add(AdNames.VIDEO_AMMO_FREE_USE, "xxtk_AD_box");
            videoAdEvents.Add(AdNames.VIDEO_FREE_SKILL, "xxtk_AD_dj");
            videoAdEvents.Add(AdNames.VIDEO_BATTLE_FAIL, "xxtk_AD_revive");
            videoAdEvents.Add(AdNames.VIDEO_OFFLINE_REWARD, "xxtk_AD_double");
            videoAdEvents.Add(AdNames.VIDEO_BATTLE_SUCC, "xxtk_AD_level_win");
        }

        private static string videoAdEventId(string adName)
        {
            string s = "";
            if(videoAdEvents.TryGetValue(adName, out s))
            {
                return s;
            }else
            {
                return "";
            }
        }

        public static void VideoAD_Show(string adName)
        {
            ADManager.Instance.TJCustomEvent("onVideoShow", videoAdEventId(adName));
        }

        public static void VideoAD_Play(string adName)
        {
            ADManager.Instance.TJCustomEvent("onVideoPlay", videoAdEventId(adName));
        }

        /// <summary>
        /// A completed video sends both onVideoCompleted and onVideoFinish, while a failed one
        /// sends only onVideoFinish, so finish counts cover both outcomes.
        /// </summary>
        public static void VideoAD_Success(string adName)
        {
            ADManager.Instance.TJCustomEvent("onVideoCompleted", videoAdEventId(adName));
            ADManager.Instance.TJCustomEvent("onVideoFinish", videoAdEventId(adName));
        }

        public static void VideoAD_Fail(string adName)
        {
            ADManager.Instance.TJCustomEvent("onVideoFinish", videoAdEventId(adName));
        }

        /// <summary>
        /// A null or empty label uses the single-argument overload.
        /// </summary>
        public static void CustomEvent(string eventId, string label = null)
        {
            if(string.IsNullOrEmpty(label))
            {
                ADManager.Instance.TJCustomEvent(eventId);
            }else
            {
                ADManager.Instance.TJCustomEvent(eventId, label);
            }
        }

        /// <summary>
        /// Starts at 0, so chapter events before any Chapter_Enter are reported under "0".
        /// </summary>
        static int chapterId = 0;
        private static string chapterName
        {
            get
            {
                return chapterId.ToString();
            }
        }
        public static void Chapter_Enter(int id)
        {
            chapterId = id;
        }
        public static void Chapter_Fail()
        {
            // The chapter id is the event name and the outcome is the label.
            CustomEvent(chapterName, "fail");
        }
        public static void Chapter_Succ()
        {
            CustomEvent(chapterName, "success");
        }

        /// <summary>
        /// Example: id 3 with sub-level 2 gives "xxtk3_2".
        /// </summary>
        private static string levelName(int id, int subLevelId)
        {
            return String.Format("xxtk{0}_{1}", id, subLevelId);
        }

        public static void Level_Enter(int id, int subLevelId)
        {
            AndroidManager.StartLevel(levelName(id, subLevelId));
        }

        public static void Level_Fail(int id, int subLevelId)
        {
            AndroidManager.FailLevel(levelName(id, subLevelId), "");
        }

        public static void Level_Succ(int id, int subLevelId)
        {
            AndroidManager.FinishLevel(levelName(id, subLevelId), "");
        }

    }
}
