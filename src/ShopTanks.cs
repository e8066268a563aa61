/*
 * Tank shop tab with a fixed set of rows, one per tank slot, each offering gold, diamond or video
 * purchase buttons, plus a free-gold panel. refreshListItems rebuilds TankInfo from the current
 * unlock tier and price rate and re-renders every row; it reruns on buff, purchase and player-info
 * events. On creation the rows start off-screen and slide in one every 0.1 s, and the free-gold
 * panel slides in after the sixth row if it has gold to offer. Tweens are tracked so that Dispose
 * can stop any that are still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// One tank row. priceRateTotal is the multiplier already applied to buyGold, and mustPlay
    /// marks the tank offered for a rewarded video.
    /// </summary>
    class TankInfo
    {
        public int id;
        public string name;
        public string urlIcon;
        public ulong buyGold;
        public ulong buyDiamond;
        public bool buyUseGold;
        public bool buyUseDiamond;
        public bool mustPlay;
        public float priceRateTotal;
    }

    public class ShopTanks : BaseComponent
    {
        AD_VideoButtion adBuyTank;
        AD_VideoButtion ad;
        Controller ctrlAd;

        ShopFreeGold freeGold;
        float takeOffRate;
        GList list;

        /// <summary>
        /// Set once the tank video loads; until then no row shows its video button.
        /// </summary>
        bool isAdBuyTankReady;
        /// <summary>
        /// Index of the row whose video button was last rendered visible; onAdBuyTank grants that
        /// row's tank.
        /// </summary>
        int adBuyTankIndex;

        List<TankInfo> infos = new List<TankInfo>();
        float priceRate = 1f;

        List<GObject> listItems = new List<GObject>();

        /// <summary>
        /// ShownAnim replaces this with the list's negative width, so rows start fully off-screen.
        /// </summary>
        private float startX = -1000;

        List<GTweener> tweeners = new List<GTweener>();

        public ShopTanks(GObject obj) : base(obj)
        {
            list = GetChild("list").asList;

            freeGold= AddComp(new ShopFreeGold(GetChild("free"), refreshFreeGold)).asComponent<ShopFreeGold>();

            ctrlAd = comp.GetController("ad");
            ctrlAd.selectedIndex = 0;

            AddEventListener("ITEM_BUFF_PRICE_BUYED", refreshListItems);
            AddEventListener("PLAYER_TANK_BUYED", refreshListItems);
            AddEventListener("PLAYER_INFO_UPDATED", refreshListItems);

            initList();

            ShownAnim();

            ad = AddComp(new AD_VideoButtion(freeGold.btnPlay, "goal_mfzs", freeGold.onClickPlay, onAdReady)).asComponent<AD_VideoButtion>();
            // This video button is given no object of its own, so the rows trigger it through
            // onClickAdBuyTank.
            adBuyTank = AddComp(new AD_VideoButtion(null, "tank_mfzs", onAdBuyTank, onAdBuyTankReady)).asComponent<AD_VideoButtion>();
        }

        void onAdBuyTankReady(bool isReady)
        {
            if (!isReady)
            {
                return;
            }

            isAdBuyTankReady = true;
            refreshListItems();
        }

        /// <summary>
        /// Starts as true so the entry animation skips the free-gold panel until refreshFreeGold
        /// finds gold to claim.
        /// </summary>
        bool hideFree = true;
        void refreshFreeGold()
        {
            hideFree = PlayerFreeGold.inst.GetAmount() == 0;

            ctrlAd.selectedIndex = hideFree ? 0 : 1;
            freeGoldAnimFly();
        }

        void onAdReady(bool isReady)
        {
            if (!isReady)
            {
                return;
            }

            refreshFreeGold();
        }

        void renderItem(int index, GObject item)
        {
            TankInfo info = infos[index];

            GetChild(item, "id").text = info.id.ToString();
            GetChild(item, "name").text = info.name;
            GetChild(item, "icon").asLoader.url = info.urlIcon;

            {
                // Tanks more than two ids above the unlocked one are masked; with unlocked id 5,
                // tank 8 and every later tank are hidden.
                item.asCom.GetController("tankHide").selectedIndex = info.id > PlayerData.me.unlockTankId + 2 ? 1 : 0;
            }

            {
                GButton btn = GetChild(item, "btnGold").asButton;
                btn.title = LargeNum.ToShortString(info.buyGold);
                btn.onClick.Set(onClickGoldBuy);
                btn.data = index;

                GButton btn2 = GetChild(item, "btnDiamond").asButton;
                btn2.title = LargeNum.ToShortString(info.buyDiamond);
                btn2.onClick.Set(onClickDiamondBuy);
                btn2.data = index;

                btn.visible = info.buyUseGold;
                btn.enabled = !PlayerData.me.gold.LitterThan(info.buyGold);

                btn2.visible = info.buyUseDiamond;
                btn2.enabled = !PlayerData.me.diamond.LitterThan(info.buyDiamond);

                GObject btn3 = GetChild(item, "btnLocked");
                btn3.enabled = false;
                btn3.visible = !btn.visible && !btn2.visible;
            }

            {
                GButton btn = GetChild(item, "btnPlay").asButton;
                btn.visible = info.mustPlay && isAdBuyTankReady;
                if (btn.visible)
                {
                    // If several rows qualify, the last one rendered is the one that counts.
                    adBuyTankIndex = index;
                }
                btn.data = index;
                btn.onClick.Set(onClickAdBuyTank);
            }
        }

        void initList()
        {
            DOTank to = DataConfig.GetTank(DataConfig.TANK_COUNT);
            // The row count is the larger of the last tank's two unlock levels, and
            // refreshListItems maps row i to tank id i + 1.
            int max = UnityEngine.Mathf.Max(to.unlock_buy_gold_level, to.unlock_buy_diamond_level);
            list.RemoveChildrenToPool();
            for (int i = 1; i <= max; i++)
            {
                listItems.Add(list.AddItemFromPool());
            }
            refreshListItems();
        }

        void refreshListItems(object data = null)
        {
            // The thresholds come from the player's currently unlocked tank: ids up to
            // unlock_buy_gold_level sell for gold, and later ids up to unlock_buy_diamond_level
            // sell for diamonds.
            priceRate = BuyTank.GetPriceRate();
            DOTank to = DataConfig.GetTank(PlayerData.me.unlockTankId);
            int golds = to.unlock_buy_gold_level;
            int diamonds = to.unlock_buy_diamond_level;
            int freeTankId = to.freeTank_video;

            infos.Clear();
            for (int i = 1; i <= listItems.Count; i++)
            {
                to = DataConfig.GetTank(i);

                var pr = BuyTank.GetPriceRateOfTank(to, priceRate);
                var info = new TankInfo();
                info.id = to.id;
                info.name = to.name;
                info.urlIcon = HitBallUI.UI_ItemUrl(to.icon);
                info.priceRateTotal = pr;
                // The gold price is scaled and then truncated, so buy_gold 1000 at a rate of 0.85
                // gives 850.
                info.buyGold = (ulong)(to.buy_gold * pr);
                info.buyDiamond = to.buy_diamond;
                info.buyUseGold = to.id <= golds;
                // Gold takes precedence, so a tank inside both thresholds shows only the gold
                // button.
                info.buyUseDiamond = !info.buyUseGold && to.id <= diamonds;
                // The video offer needs both the configured free tank id and a PlayerFreeTank that
                // is not locked.
                info.mustPlay = to.id == freeTankId && !PlayerFreeTank.inst.isLocked();

                infos.Add(info);
            }

            for (int i = 0; i < listItems.Count; i++)
            {
                renderItem(i, listItems[i]);
            }
        }

        void onClickGoldBuy(EventContext context)
        {
            UnityEngine.Debug.Log("金币购买");
            int index = (int)(context.sender as GObject).data;
            TankInfo tankInfo = infos[index];

            buyTank(tankInfo, false);
        }

        void onClickDiamondBuy(EventContext context)
        {
            UnityEngine.Debug.Log("钻石购买");
            int index = (int)(context.sender as GObject).data;
            TankInfo tankInfo = infos[index];

            buyTank(tankInfo, true);
        }

        void onClickAdBuyTank()
        {
            // Starts the video on the shared ad button, and completion comes back through
            // onAdBuyTank.
            adBuyTank.onClickMe();
        }

        void onAdBuyTank()
        {
            UnityEngine.Debug.Log("获取");
            TankInfo info = infos[adBuyTankIndex];

            // The tank is added in the GoldBoxed state.
            PlayerFreeTank.inst.DoGet();

            PlayerData.me.AddTank(info.id, TankState.GoldBoxed, true);
            new TipFloatWin(GameStrings.BuySuccess);
        }

        /// <summary>
        /// Spending is left to BuyTank, and when its check fails this method does nothing more.
        /// </summary>
        void buyTank(TankInfo tank, bool useDiamond)
        {
            if (useDiamond)
            {
                if (BuyTank.CheckCanDiamondBuy(tank.buyDiamond))
                {
                    BuyTank.DiamondBuy(tank.id, tank.buyDiamond);
                }
            }
            else
            {
                if (BuyTank.CheckCanGoldBuy(tank.buyGold))
                {
                    BuyTank.GoldBuy(tank.id, tank.buyGold, true);
                }
            }
        }

        public override void Dispose()
        {
            // Running tweens are stopped before base disposal releases the objects they move.
            killAllTweeners();

            base.Dispose();
        }

        void ShownAnim()
        {
            // Placing rows 10 px beyond the list's width puts them just outside its left edge.
            startX = -list.width - 10;

            for (int i = 0; i < listItems.Count; i++)
            {
                listItems[i].x = startX;
            }

            freeGold.obj.x = startX;

            // Repeats every 0.1 s, and startAnimFly clears the timer once every row has started.
            doLoop(0.1f, startAnimFly, 0);
        }

        private void killAllTweeners()
        {
            foreach (GTweener tw in tweeners)
            {
                tw.Kill(false);
            }

            tweeners.Clear();
        }

        private void onTweenDone(GTweener tw)
        {
            // Finished tweens leave the list, so killAllTweeners only sees active ones.
            tweeners.Remove(tw);
        }

        private int indexShowing = 0;
        private float durationMove = 0.3f;
        /// <summary>
        /// The free-gold panel joins the animation once the sixth row has started.
        /// </summary>
        private int indexFreeGold = 6;
        private void startAnimFly(object o)
        {
            if (indexShowing >= listItems.Count)
            {
                clearTimer(startAnimFly);
                return;
            }

            GObject tar = listItems[indexShowing];
            indexShowing++;
            GTweener tw = tar.TweenMoveX(0, durationMove).OnComplete(this.onTweenDone);
            tweeners.Add(tw);

            // indexShowing has already been incremented, so this is true right after the row at
            // index 5 starts.
            if (indexShowing == indexFreeGold && !hideFree)
            {
                tw = freeGold.obj.TweenMoveX(0, durationMove).OnComplete(this.onTweenDone);
                tweeners.Add(tw);
            }
        }

        private void freeGoldAnimFly()
        {
            freeGold.obj.x = startX;

            // If the row animation has already passed the free-gold slot, the panel slides in now;
            // otherwise startAnimFly moves it when it reaches that slot, provided hideFree is
            // false.
            if (indexShowing >= indexFreeGold)
            {
                GTweener tw = freeGold.obj.TweenMoveX(0, durationMove).OnComplete(this.onTweenDone);
                tweeners.Add(tw);
            }
        }
    }
}
