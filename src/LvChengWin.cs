/*
 * Lets the player browse the entries in PlayerLvCheng.inst through a virtual list and pick one to
 * use. A locked entry can be lent by watching an ad, and random choice can be switched on.
 * showLvCheng reads the first visible index after every scroll and sets currentId, the name,
 * unlock progress and state page from that entry. The use button, the ad and the random toggle
 * write usingId, usingId_AD and isRandom back to PlayerLvCheng and then redraw. getUsingId follows
 * the same precedence the start button uses: random first, then the ad-lent id, then usingId.
 */
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

namespace HitBall
{
	public class LvChengWin : BaseWindow
	{
        AD_VideoButtion ad;
        Controller ctrlAd;

        PlayerLvCheng LvCheng;

        Controller state;
        GList list;

        GTextField name;
        GTextField num;
        GProgressBar progress;

        GButton rand;

        int currentId;

        public LvChengWin()
        {
            createUI("HitBall", "LvChengWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GetChild("win/btnClose").onClick.Set(Close);

            LvCheng = PlayerLvCheng.inst;

            GetChild("btnLeft").onClick.Set(onClickLeft);
            GetChild("btnRight").onClick.Set(onClickRight);
            GetChild("btnUse").onClick.Set(onClickUse);

            ctrlAd = view.GetController("ad");
            // The ad page starts at 0 and switches to 1 only when onAdReady reports a ready ad.
            ctrlAd.selectedIndex = 0;

            ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"),
                "home_mfzs", onAdPlayed, onAdReady)).asComponent<AD_VideoButtion>();

            state = comp.GetController("state");

            list = GetChild("list").asList;
            name = GetChild("name").asTextField;
            num = GetChild("num").asTextField;
            progress = GetChild("progress").asProgress;
            rand = GetChild("rand").asButton;
            name.text = "";
            num.text = "";
            progress.value = 0;
            rand.selected = LvCheng.isRandom;
            rand.onChanged.Set(() => {
                LvCheng.isRandom = rand.selected;
                showLvCheng();
            });

            list.SetVirtual();
            list.itemRenderer = renderItem;
            list.numItems = LvCheng.infos.Count;
            // getDefaultId returns an entry id, and subtracting one gives the list index, so ids
            // are taken to match list positions. For example, id 3 scrolls to index 2. An
            // out-of-range result leaves the scroll where it is.
            int id = getDefaultId() - 1;
			if (id >= 0 && id < DataConfig.LV_CHENG_COUNT) {
				list.ScrollToView(id, false);
			}
			// The handler is added after the first, unanimated ScrollToView, and showLvCheng is
			// then called directly for the initial state.
			list.scrollPane.onScroll.Add(showLvCheng);

            showLvCheng();
        }

        /// <summary>
        /// Prefers a random locked entry that is not the one currently lent by the ad. Failing that
        /// it takes the last unlocked entry in list order, and otherwise 1. For example, with ids 1
        /// to 4, ids 3 and 4 locked and usingId_AD 3, the locked list is [4] and the result is 4.
        /// </summary>
        int getDefaultId() {
            List<int> advertising = new List<int>();
            List<int> unlock = new List<int>();
            foreach (var info in LvCheng.infos) {
                if (!info.isLocked) {
                    unlock.Add(info.id);
                }
                if (info.isLocked && LvCheng.usingId_AD != info.id) {
                    advertising.Add(info.id);
                }
            }
            if (advertising.Count > 0) {
                return advertising[UnityEngine.Random.Range(0, advertising.Count)];
            }
            if (unlock.Count > 0) {
                return unlock[unlock.Count - 1];
            }
            return 1;
		}

		/// <summary>
		/// -1 matches no entry id, so no entry shows as in use while random is on.
		/// </summary>
		int getUsingId() {
            if (LvCheng.isRandom) {
                return -1;
            }
			if (LvCheng.usingId_AD <= 0) {
				return LvCheng.usingId;
			}
			return LvCheng.usingId_AD;
		}

        void onClickRight()
        {
            // The first child in view is the current index. Right stops at the last item and left
            // stops at index 0.
            int id = list.GetFirstChildInView();
            if (id + 1 < list.numItems)
            {
                list.ScrollToView(id + 1, true);
            }
        }

        void onClickLeft()
        {
            int id = list.GetFirstChildInView();
            if (id > 0)
            {
                list.ScrollToView(id - 1, true);
            }
        }

        void onClickUse()
        {
            // Choosing normally clears the ad-lent id so usingId takes effect. An out-of-range
            // currentId still clears the ad id and random, but leaves usingId unchanged.
            LvCheng.usingId_AD = -1;
            if (currentId > 0 && currentId <= DataConfig.LV_CHENG_COUNT)
            {
                LvCheng.usingId = currentId;
            }
            LvCheng.isRandom = false;
            showLvCheng();
        }

        void onAdReady(bool isReady)
        {
            if (!isReady)
            {
                return;
            }
            ctrlAd.selectedIndex = 1;
        }

        void onAdPlayed()
        {
            if (currentId > 0 && currentId <= DataConfig.LV_CHENG_COUNT)
            {
                // Only the ad-lent id is set; usingId keeps the normally chosen entry for when the
                // ad id is cleared.
                LvCheng.usingId_AD = currentId;
            }
            LvCheng.isRandom = false;
            showLvCheng();
        }

        void showLvCheng()
        {
            int index = list.GetFirstChildInView();
            if (index >= 0 && index < LvCheng.infos.Count)
            {
                PlayerLvCheng.Info info = LvCheng.infos[index];
                currentId = info.id;
                name.text = info.lvCheng.name;
                progress.max = 100;
                if (info.lvCheng.unlock_chapter > 0)
				{
					// This is an integer percentage: for example, finishChapter 3 against
					// unlock_chapter 10 gives 30.
					progress.value = PlayerData.me.finishChapter * 100 / info.lvCheng.unlock_chapter;
					num.text = string.Format(GameStrings.Get("fmtLvChengUnlock"), PlayerData.me.finishChapter, info.lvCheng.unlock_chapter);
                    num.visible = true;
                    progress.visible = true;
                }
                else
                {
                    num.visible = false;
                    progress.visible = false;
                }

                int id = getUsingId();
                // Page 1 means in use, 3 means locked and 0 means available. The in-use test comes
                // first, so a locked entry lent by the ad shows as in use.
                if (info.id == id)
                {
                    state.selectedIndex = 1;
                }
                else if (info.isLocked)
                {
                    state.selectedIndex = 3;
                }
                else
                {
                    state.selectedIndex = 0;
                }

                rand.selected = LvCheng.isRandom;
            }
        }

        void renderItem(int index, GObject item)
        {
            GLoader loader = GetChild(item, "icon").asLoader;
            string url = null;
            if (index >= 0 && index < LvCheng.infos.Count)
            {
                url = HitBallUI.UI_ItemUrl(LvCheng.infos[index].lvCheng.icon);
            }
            // An out-of-range index gives a null icon, which clears a recycled item.
            loader.icon = url;
        }
    }
}
