/*
 * Builds the main screen as the one instance held in MainUI.inst. The constructor disposes any
 * previous instance, loads the layout asynchronously, and wires subcomponents, buttons and event
 * listeners in onUIComlete. The start button picks a battle scene from PlayerLvCheng and loads it,
 * with Close as the load callback. dealOfflineGold works out gold earned while away, shortly after
 * load and again each time focus returns. It either adds that gold directly or offers it through
 * OfflineRewardWin.
 */
using FairyGUI;
using System;
using UnityEngine;

namespace HitBall
{
	public class MainUI : BaseSprite
	{
        static public MainUI inst { get; private set; }

        public MainUI_Place place { get; private set; }
        public MainUI_TankInShow tankShow { get; private set; }
        public MainUI_TankSell sell { get; private set; }

        MainUI_Guide guide;
        PlayerInfos playerInfos;

        public GButton btnStart { get; private set; }

        MainUI_BtnsRightTop btns;


        public MainUI()
        {
            // The static Close disposes the old instance and clears inst before this one takes its
            // place.
            Close();
            inst = this;
            createUIAsync("HitBall", "MainUI", onUIComlete);
        }

        static public void Close()
        {
            if (inst != null)
            {
                inst.Dispose();
                inst = null;
            }
        }

        public void onUIComlete()
        {
            // Gravity is set again every time the main screen is built.
            Physics.gravity = Vector3.up * -9.8f;
            btns = AddComp(new MainUI_BtnsRightTop(GetChild("btnsRightTop"))).asComponent<MainUI_BtnsRightTop>();
            tankShow = AddComp(new MainUI_TankInShow(GetChild("show"))).asComponent<MainUI_TankInShow>();
            sell = AddComp(new MainUI_TankSell(GetChild("sell"))).asComponent<MainUI_TankSell>();
            // place receives sell, so sell must be created before it.
            place = AddComp(new MainUI_Place(GetChild("place"), sell)).asComponent<MainUI_Place>();
            AddComp(new PlayerInfos(view));
            AddComp(new MainUI_BtnBuffZengYi(GetChild("btnSpeed")));
            AddComp(new MainUI_BtnBuyTank(GetChild("buyTank")));

            GetChild("btnHome").onClick.Set(onClickHome);
            GetChild("btnSet").onClick.Set(()=> new SettingWin());
            btnStart = GetChild("btnStart").asButton;
            btnStart.onClick.Set(onClickStart);
            // The button shows the next chapter to play, which is finishChapter + 1.
            btnStart.title = string.Format(GameStrings.Get("fmtLevelBtnStart"), PlayerData.me.finishChapter + 1);

            GetChild("btnShop").onClick.Set(() => new ShopWin());

            guide = AddComp(new MainUI_Guide(this)).asComponent<MainUI_Guide>();
            AddComp(new MainUI_AirDrop(GetChild("uav")));

            AddEventListener(EventCallBack.PLAYER_UNLOCK_TANK, onUnlockTank);
            AddEventListener(EventCallBack.PLAYER_LEVEL_UP, onLevelUp);
            AddEventListener(EventCallBack.GET_FOCUS, onAppGetFocus);
            AddEventListener(EventCallBack.LOSS_FOCUS, onAppLossFocus);
            doOnce(0.1f, dealOfflineGold);
        }

        void onClickStart() {
            EventManager.GetInstance.DispatchEvent("GUIDE_DONE", (int)GuideId.GUIDE01_START_BATTLE);
            // A map lent by the ad (-1 when cleared) takes priority over the normally chosen one, as
            // the map picker shows it.
            int id = PlayerLvCheng.inst.usingId_AD > 0 ? PlayerLvCheng.inst.usingId_AD : PlayerLvCheng.inst.usingId;
            // Random mode overrides both stored ids and draws from GetAllUnlock. If that list is
            // empty, the id chosen above is kept.
            if (PlayerLvCheng.inst.isRandom) {
                var allIds = PlayerLvCheng.inst.GetAllUnlock();
                if (allIds.Count > 0) {
                    id = allIds[UnityEngine.Random.Range(0, allIds.Count)];
                }
            }
            // The scene name is built from the id, so for example id 2 loads "Hitball_Battle2".
            GameCtrl.inst.LoadSceneAsync($"Hitball_Battle{id}", Close);
        }

        void onClickHome()
        {
        }

        void onUnlockTank(object o)
        {
            new NewTankWin();
        }

        void onLevelUp(object o = null)
        {
            new LevelUpWin();
            btns.showButtonsOnLevelUp();
        }

        void onAppLossFocus(object o = null) {
            PlayerData.me.haveGetOnlineTimeOnStart = false;
        }

        void onAppGetFocus(object o = null) {
            doOnce(0.2f, dealOfflineGold);
        }

        void dealOfflineGold(object o = null) {
            DateTime lastOnlineTime = PlayerData.me.getLastOnlineTime();
            // The first 10 seconds away are ignored: 70 seconds away gives s = 60, and 10 seconds
            // or less returns with no reward.
            double s = (DateTime.Now - lastOnlineTime).TotalSeconds - 10;
            if (s <= 0) {
                return;
            }

            double offlineHours = s / 3600.0;
            // Per-second base output scaled to a per-hour value.
            ulong BaseOutputPerHour = (ulong)PlayerData.me.GetAllTankBaseOutput() * 3600;
            double offlineReward = 0;
            // Each tier from 1 to OFFLINE_REWARD_COUNT that offlineHours reaches adds the hours
            // spent inside its min_time..max_time range, times its revenue_multiple. For example,
            // 5 hours away with tiers 0-2 at x1 and 2-8 at x0.5 and a base of 1000 per hour gives
            // 2000 + 1500 = 3500.
            for (int i = 1; i <= DataConfig.OFFLINE_REWARD_COUNT; i++) {
                DOOfflineReward doOffline = DataConfig.GetOfflineReward(i);
                if (doOffline != null && offlineHours >= doOffline.min_time) {
                    double hoursLast = (offlineHours < doOffline.max_time ? offlineHours : doOffline.max_time) - doOffline.min_time;
                    offlineReward += BaseOutputPerHour * hoursLast * doOffline.revenue_multiple;
                }
            }
            // Absences under 600 seconds, after the 10-second deduction, or any absence while a
            // layer guide is showing, add the gold silently instead of opening a window.
            if (s < 600 || GameCtrl.isShowingLayerGuide) {
                PlayerData.me.AddGold((ulong)offlineReward);
            } else {
                new OfflineRewardWin((ulong)offlineReward);
            }
        }
    }
}
