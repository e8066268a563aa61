/*
 * Runs a lucky-draw wheel window: it shows the free draws left and a reset countdown, spins the
 * wheel to a randomly picked prize, and grants that prize when the spin ends. A draw starts either
 * from a free draw or by paying diamonds. Either charge is passed into doGo and runs only inside
 * the spin's completion. isChouJiang and the 'isChoujiang' controller mark a spin in progress.
 * reset is handed to each reward's CongratulationWin; it clears that flag and rewinds the wheel to
 * 0, so every spin starts from the same angle.
 */
using System;
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// 抽奖
    /// </summary>
    public class ChouJiangWin : BaseWindow
    {
        /// <summary>
        /// Diamond cost of one paid draw; refresh also uses it as the buy button's title and checks
        /// the player's diamonds against it.
        /// </summary>
        private const uint CHOUJIANG_PRICE = 5;

        /// <summary>
        /// The constructor always overwrites this with its argument, whose default is false. When
        /// true, leaving the window also closes BattleUI and loads the main scene.
        /// </summary>
        private bool changedToMainScene = true;//返回时是否跳转到主场景


        private AD_VideoButtion ad;
        private Controller ctrlAd;

        /// <summary>
        /// doGo sets this before the spin and reset clears it; refresh mirrors it into
        /// ctrlIsChoujiang.
        /// </summary>
        private bool isChouJiang;       //正在抽奖

        private GObject resetTime;      //重置时间
        private GObject freeCount;      //剩余抽奖次数
        private GObject center;         //中心转盘

        private GButton btnGo;          //抽奖按钮
        private GButton btnBuy;         //购买按钮

        private Controller ctrlIsChoujiang;

        /// <summary>
        /// The running spin. Its own completion callback clears it, and onClickBack kills it.
        /// </summary>
        private GTweener tweener;

        public ChouJiangWin(bool changedToMainScene = false)
        {
            this.changedToMainScene = changedToMainScene;
            createUI("HitBall", "ChouJiangWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GetChild(mainView, "btnBack").onClick.Set(onClickBack);

            ctrlIsChoujiang = view.GetController("isChoujiang");

            center = GetChild("zhuanpan/center");
            resetTime = GetChild("resetTime");
            freeCount = GetChild("freeCount");

            btnGo = GetChild("btnGo").asButton;
            btnBuy = GetChild("btnBuy").asButton;
            GetChild("btnHelp").onClick.Set(() =>
            {
                new ChouJiangHelpWin();
            });

            btnGo.onClick.Set(onClickGo);
            btnBuy.onClick.Set(onClickBuy);

            // Redraws when player info changes, in addition to the once-a-second loop started
            // below that keeps the countdown ticking.
            AddEventListener("PLAYER_INFO_UPDATED", refresh);

            ctrlAd = view.GetController("ad");
            // Starts on controller page 0; onAdReady moves it to 1 once a video reports ready.
            ctrlAd.selectedIndex = 0;
            ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"), "rotary_mfzs", onAdPlayed, onAdReady)).asComponent<AD_VideoButtion>();

            doLoopBegin(1, refresh);
        }

        private void onClickBack()
        {
            // Killing without completing skips the OnComplete in doGo, so neither the charge nor
            // the reward runs for a spin left by pressing back.
            tweener?.Kill();
            tweener = null;
            Close();

            if (changedToMainScene)
            {
                BattleUI.Close();
                UnityEngine.SceneManagement.SceneManager.LoadScene("Hitball_Main");
            }
        }

        private void refresh(object o = null)
        {
            TimeSpan ts;
            // times is the number of free draws left; ts is shown as the reset countdown built
            // from its Hours, Minutes and Seconds parts.
            int times = PlayerChouJiang.inst.GetTimesInfo(out ts);
            freeCount.text = string.Format(GameStrings.Get("fmtChouJiangFreeTimes"), times);
            resetTime.text = string.Format(GameStrings.Get("fmtChouJiangResetTime"), ts.Hours, ts.Minutes, ts.Seconds);

            // Only one of the two buttons shows: go while free draws remain, buy otherwise. Buy is
            // disabled while diamond.LitterThan(CHOUJIANG_PRICE) is true.
            btnGo.visible = times > 0;
            btnBuy.visible = !btnGo.visible;
            btnBuy.title = CHOUJIANG_PRICE.ToString();
            btnBuy.enabled = !PlayerData.me.diamond.LitterThan(CHOUJIANG_PRICE);

            ctrlIsChoujiang.selectedIndex = isChouJiang ? 1 : 0;
        }

        /// <summary>
        /// Rolls uniformly in 0–100 against cumulative thresholds: below 1 gives 6 (1%), below 3
        /// gives 4 (2%), below 5 gives 1 (2%), below 35 gives 2 (30%), below 65 gives 5 (30%), and
        /// anything else gives 3. For example, a roll of 40.2 is past 35 but under 65, so it
        /// returns 5.
        /// </summary>
        private int randomItemId()
        {
            float r = UnityEngine.Random.Range(0f, 100f);
            float threshold = 1;
            if (r < threshold)
            {
                return 6;
            }
            threshold += 2;
            if (r < threshold)
            {
                return 4;
            }
            threshold += 2;
            if (r < threshold)
            {
                return 1;
            }
            threshold += 30;
            if (r < threshold)
            {
                return 2;
            }
            threshold += 30;
            if (r < threshold)
            {
                return 5;
            }
            threshold += 35;
            return 3;
        }

        /// <summary>
        /// Paid draw: the diamonds are deducted when the spin completes, just before the prize is
        /// granted.
        /// </summary>
        private void onClickBuy()
        {
            doGo(() =>
            {
                PlayerData.me.DelDiamond(CHOUJIANG_PRICE);
            });
        }

        private void onClickGo()
        {
            doGo(() =>
            {
                PlayerChouJiang.inst.DoChouJiang();
            });
        }

        private void onAdReady(bool isReady)
        {
            if (isReady == false)
            {
                return;
            }

            ctrlAd.selectedIndex = 1;
        }

        private void onAdPlayed()
        {
            PlayerChouJiang.inst.DoAddTimeFromPlayAd();
        }

        /// <summary>
        /// onTurnDone carries the cost of the draw and runs inside the spin's completion, ahead of
        /// the reward method.
        /// </summary>
        private void doGo(Callback onTurnDone)
        {
            const int ROTATION_INIT = 360;
            const int ROTATION_BLOCKS = 6; //转盘分多少个区域，数量要和转盘提供的泛型数量一致

            const int TURN_SECONDS = 3; //转多久

            // Marks the spin first, so refresh switches the controller before the tween starts.
            isChouJiang = true;
            refresh();

            float oneBlockRotation = (float)ROTATION_INIT / ROTATION_BLOCKS;
            // 3600 degrees is ten full turns, added before landing on the prize sector; one sector
            // is 360 / 6 = 60 degrees.
            const int minBeishu = 3600;

            int itemId = randomItemId();

            // Until the GUIDE03_NEW_TANK guide is done, a tank prize is swapped for prize 5.
            if (itemId == 3 && PlayerGuide.inst.isGuideDone((int)GuideId.GUIDE03_NEW_TANK) == false)
            {
                Debug.Log("没有完成引导合并，不给坦克");
                itemId = 5;
            }
            // Prize ids map to sectors in reverse: id 1 gives 6 and id 6 gives 1. For id 2, r =
            // 3600 + 60 * 5 = 3900, which stops 300 degrees round from 0.
            int mutiple = ROTATION_BLOCKS - itemId + 1;//奖励所在区域的位置

            float r = minBeishu + oneBlockRotation * mutiple;

            GameCtrl.PlayShortSound("Sound_choujiang");

            // The end angle r only picks the right sector because reset rewinds the wheel to 0
            // before the next spin.
            tweener = center.TweenRotate(r, TURN_SECONDS).OnComplete(() =>
            {
                tweener = null;
                onTurnDone?.Invoke();

                switch (itemId)
                {
                    case 1://钻石
                        getDiamond();
                        break;
                    case 2://碰碰盾牌
                        getShouYi();
                        break;
                    case 3://坦克
                        getTank();
                        break;
                    case 4://24小时时间礼包
                        get24Hour();
                        break;
                    case 5://增益卡
                        getZengYi();
                        break;
                    case 6:
                        get48Hour();
                        break;
                }
            });
        }

        /// <summary>
        /// The parameters only match the CongratulationWin callback and are not read.
        /// </summary>
        private void reset(CongratulationItemType itemType = CongratulationItemType.DIAMOND, ulong amount = 0)
        {
            isChouJiang = false;
            refresh();
            center.rotation = 0;
        }

        private void getDiamond()
        {
            ulong amount = 100;
            new CongratulationWin(CongratulationItemType.DIAMOND, amount, reset);

            PlayerData.me.AddDiamond(amount);
        }

        private void getShouYi()
        {
            ulong amount = 5;
            new CongratulationWin(CongratulationItemType.ITEM_SHOUYI, amount, reset);
            ItemBuffShouYi.inst.actived = true;
        }

        private void getZengYi()
        {
            ulong amount = 2;
            new CongratulationWin(CongratulationItemType.ITEM_ZENGYI, amount, reset);
            ItemBuffZengYi.inst.actived = true;
        }

        private void get24Hour()
        {
            // The gold amount comes from CalcTimeItemGold with argument 2; get48Hour passes 3
            // instead.
            ulong amount = PlayerData.me.CalcTimeItemGold(2);
            new CongratulationWin(CongratulationItemType.GOLD, amount, reset);
            PlayerData.me.AddGold(amount);
        }
        private void get48Hour()
        {
            ulong amount = PlayerData.me.CalcTimeItemGold(3);
            new CongratulationWin(CongratulationItemType.GOLD, amount, reset);
            PlayerData.me.AddGold(amount);
        }

        private void getTank()
        {
            ulong amount = 4;
            // The id is randomTank_level_1 from the config entry for the player's unlockTankId,
            // plus one. Four copies of it are added, each in the GoldBoxed state.
            int tankId = DataConfig.GetRandomTank(PlayerData.me.unlockTankId).randomTank_level_1 + 1;
            DataConfig.GetTank(tankId);
            new CongratulationWin(CongratulationItemType.TANK, amount, reset);
            for (uint i = 0; i < amount; i++)
            {
                Debug.Log(tankId);
                PlayerData.me.AddTank(tankId, TankState.GoldBoxed);
            }
        }
    }
}
