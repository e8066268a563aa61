/*
 * Tracks progress through five sub-chapters, shown by BattleUI_ChapterState markers keyed 1 to 5,
 * with the fifth flagged as last. On load, it shows the level number and the next one, then marks
 * earlier markers done, the current one in progress and later ones to do. Reaching sub-chapter 5
 * instead opens a BattleLastChapterWin with the last marker. On clear, it marks the current marker
 * done and opens a BattleResultGuliWin. That window's callback loads the next sub-chapter, or,
 * after the fifth, increments finishChapter and dispatches CHAPTER_FINISHED.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class BattleUI_ChapterInfo : BaseComponent
    {
        private const int lastSubChapterId = 5;
        private int currentChapter;
        private GTextField chapter;
        private GTextField chapter2;
        private Dictionary<int, BattleUI_ChapterState> chapters = new Dictionary<int, BattleUI_ChapterState>();

        public BattleUI_ChapterInfo(GObject obj) : base(obj)
        {
            chapter = GetChild("chapter").asTextField;
            chapter2 = GetChild("chapter2").asTextField;
            for (int i = 1; i <= BattleUI_ChapterInfo.lastSubChapterId; i++)
            {
                chapters.Add(i,
                    new BattleUI_ChapterState(GetChild("c" + i),
                        i == BattleUI_ChapterInfo.lastSubChapterId
                    ).asComponent<BattleUI_ChapterState>());
            }

            AddEventListener("CHAPTER_LOADED", onChapterLoaded);
            AddEventListener("CHAPTER_CLEAR", onChapterClear);
        }

        private void onChapterLoaded(object o = null)
        {
            currentChapter = BattleCtrl.inst.levelId;
            chapter.text = currentChapter.ToString();
            GetChild("chapter2").text = (currentChapter + 1).ToString();
            int subChapterId = BattleCtrl.inst.subLevelId;
            // Sub-chapter 5 or above skips the per-marker update, and 0 or below leaves all
            // markers unchanged.
            if (subChapterId >= BattleUI_ChapterInfo.lastSubChapterId)
            {
                new BattleLastChapterWin(chapters[BattleUI_ChapterInfo.lastSubChapterId]);
                return;
            }

            if (subChapterId >= 1)
            {
                foreach (KeyValuePair<int, BattleUI_ChapterState> kvp in chapters)
                {
                    int key = kvp.Key;
                    if (key < subChapterId)
                    {
                        chapters[kvp.Key].SetDone();
                    }
                    else if (key == subChapterId)
                    {
                        chapters[kvp.Key].SetDoing();
                    }
                    else
                    {
                        chapters[kvp.Key].SetToDo();
                    }
                }
            }
        }

        private void onChapterClear(object data = null)
        {
            int subChapterId = BattleCtrl.inst.subLevelId;
            // The range check keeps the dictionary lookup from throwing for ids outside 1 to 5.
            if (subChapterId >= 1 && subChapterId <= BattleUI_ChapterInfo.lastSubChapterId)
            {
                chapters[subChapterId].SetDone();
            }

            if (subChapterId >= BattleUI_ChapterInfo.lastSubChapterId)
            {
                /* 结算，最后一关 */
                new BattleResultGuliWin(delegate()
                {
                    PlayerData.me.finishChapter++;
                    DispatchEvent("CHAPTER_FINISHED");
                });
                return;
            }

            /* 结算，进入下一关 */
            new BattleResultGuliWin(delegate()
            {
                // The lambda captures the local subChapterId, so clearing sub-chapter 2 loads 3
                // even if BattleCtrl's value changes before the popup closes.
                BattleCtrl.inst.LoadChapter(subChapterId + 1);
            });
        }
    }
}
