/*
 * Item shop tab that lists consumable and buff purchases, plus a free-diamond panel whose video
 * button grants diamonds. refreshList rebuilds the ItemInfo list from player state and
 * configuration, and the virtual list renders rows from it by index. A buy click applies the row's
 * handler, deducts the price, shows a tip and rebuilds the list so that tiered buffs move on to
 * their next tier.
 */
using System.Collections.Generic;
using FairyGUI;

namespace HitBall
{
    /// <summary>
    /// One shop row. handler applies the purchase, data carries a handler-specific value (the gold
    /// granted for time items), and the buyUse flags choose which price button appears.
    /// </summary>
    class ItemInfo
    {
        public Callback<ItemInfo> handler;
        public int id;
        public string name;
        public string urlIcon;
        public ulong buyGold;
        public ulong buyDiamond;
        public bool buyUseGold;
        public bool buyUseDiamond;
        public ulong data;
    }

    public class ShopItems : BaseComponent
    {
        AD_VideoButtion ad;
        Controller ctrlAd;

        ShopFreeDiamond freeDiamond;
        GList list;
        List<ItemInfo> infos = new List<ItemInfo>();
        public ShopItems(GObject obj) : base(obj)
        {
            // The panel's onGot callback updates the ad controller after a claim changes the
            // remaining amount.
            freeDiamond = AddComp(new ShopFreeDiamond(GetChild("free"), refreshFreeDiamond)).asComponent<ShopFreeDiamond>();

            ctrlAd = comp.GetController("ad");
            ctrlAd.selectedIndex = 0;
            // The video button sits on the free panel's btnPlay, and a completed video calls
            // ShopFreeDiamond.onClickPlay.
            ad = AddComp(new AD_VideoButtion(freeDiamond.btnPlay, "gift_mfzs", freeDiamond.onClickPlay, onAdReady)).asComponent<AD_VideoButtion>();

            list = GetChild("list").asList;
            list.SetVirtual();
            list.itemRenderer = renderItem;
            // infos is still empty at this point, so this sets zero rows until refreshList fills
            // it.
            list.numItems = infos.Count;

            refreshList();

            AddEventListener("PLANER_TANK_UPDATED", o =>
            {
                refreshList();
            });
        }

        void refreshFreeDiamond()
        {
            ulong n = PlayerFreeDiamond.inst.GetAmount();
            // Controller index 0 means nothing is left to claim; index 1 means an amount is
            // available.
            ctrlAd.selectedIndex = n == 0 ? 0 : 1;
        }

        void onAdReady(bool isReady)
        {
            if (!isReady)
            {
                return;
            }

            refreshFreeDiamond();
        }

        void renderItem(int index, GObject item)
        {
            ItemInfo info = infos[index];
            GetChild(item, "icon").asLoader.url = info.urlIcon;
            GetChild(item, "name").asRichTextField.text = info.name;

            GButton btnGold = GetChild(item, "btnGold").asButton;
            btnGold.title = LargeNum.ToShortString(info.buyGold);
            btnGold.onClick.Set(onClickGoldBuy);
            // The row index is stored on the button because every row shares the same click
            // handlers.
            btnGold.data = index;

            GButton btnDiamond = GetChild(item, "btnDiamond").asButton;
            btnDiamond.title = LargeNum.ToShortString(info.buyDiamond);
            btnDiamond.onClick.Set(onClickDiamondBuy);
            btnDiamond.data = index;


            btnGold.visible = info.buyUseGold;
            // The button is enabled unless LitterThan reports the balance as below the price.
            btnGold.enabled = !PlayerData.me.gold.LitterThan(info.buyGold);

            btnDiamond.visible = info.buyUseDiamond;
            btnDiamond.enabled = !PlayerData.me.diamond.LitterThan(info.buyDiamond);

            GObject btn = GetChild(item, "btnLocked");
            btn.enabled = false;
            // The disabled locked button appears only when neither price button is visible.
            btn.visible = !btnGold.visible && !btnDiamond.visible;
        }

        void refreshList()
        {
            // Rows are added in this order: time items, the next tank price buff tier, the next
            // tank ShouYi buff tier, the ItemBuffShouYi row, and finally the ItemBuffZengYi row,
            // which is always added.
            infos.Clear();

            if (PlayerData.me.level >= DataConfig.TIME_ITEM_NEED_LEVEL)
            {
                // Time items are numbered from 1 to TIME_ITEM_COUNT inclusive.
                for (int i = 1, n = DataConfig.TIME_ITEM_COUNT; i <= n; i++)
                {
                    var ti = DataConfig.GetTimeItem(i);

                    var gold = PlayerData.me.CalcTimeItemGold(i);
                    var info = new ItemInfo();
                    info.handler = buyTimeItem;
                    info.id = i;
                    info.data = gold;
                    // The name goes on the first line, and the second line holds the coin image
                    // followed by the gold amount; {2} is the icon URL and {1} is the amount.
                    info.name = string.Format("{0}\n[img]{2}[/img] {1}", ti.name, LargeNum.ToShortString(gold), HitBallUI.UI_ItemUrl("coin"));
                    info.urlIcon = HitBallUI.UI_ItemUrl(ti.icon);
                    info.buyGold = 0;
                    info.buyDiamond = ti.diamond_price;
                    info.buyUseGold = false;
                    info.buyUseDiamond = true;

                    if (PlayerData.me.level < DataConfig.TIME_ITEM_NEED_LEVEL)
                    {
                        info.buyUseGold = false;
                        info.buyUseDiamond = false;
                    }

                    infos.Add(info);
                }
            }

            {
                // Looks up the tier after the current one; a null result means there is no further
                // tier, and the row is left out.
                var to = DataConfig.GetTankPriceBuff(PlayerData.me.tankBuffPriceLevel + 1);
                if (to != null)
                {
                    var info = new ItemInfo();
                    info.handler = buyTankBuffPrice;
                    info.id = to.id;
                    info.name = to.name;
                    info.urlIcon = HitBallUI.UI_ItemUrl(to.icon);
                    info.buyGold = to.price;
                    info.buyDiamond = 0;
                    info.buyUseGold = true;
                    info.buyUseDiamond = false;
                    infos.Add(info);
                }
            }
            {
                var to = DataConfig.GetTankShouYiBuff(PlayerData.me.tankBuffShouYiLevel + 1);
                if (to != null)
                {
                    var info = new ItemInfo();
                    info.handler = buyTankBuffShouYi;
                    info.id = to.id;
                    info.name = to.name;
                    info.urlIcon = HitBallUI.UI_ItemUrl(to.icon);
                    info.buyGold = to.price;
                    info.buyDiamond = 0;
                    info.buyUseGold = true;
                    info.buyUseDiamond = false;
                    infos.Add(info);
                }
            }

            ItemBuffShouYi bso = ItemBuffShouYi.inst;
            if (PlayerData.me.level >= bso.needLevel)
            {
                var info = new ItemInfo();
                info.handler = buyItemShouYi;
                info.id = 0;
                info.name = bso.name;
                info.urlIcon = HitBallUI.UI_ItemUrl(bso.icon);
                info.buyGold = 0;
                info.buyDiamond = bso.priceDiamond;
                info.buyUseGold = false;
                info.buyUseDiamond = true;
                infos.Add(info);
            }
            ItemBuffZengYi bzo = ItemBuffZengYi.inst;
            {
                var info = new ItemInfo();
                info.handler = buyItemZengYi;
                info.id = 0;
                info.name = bzo.name;
                info.urlIcon = HitBallUI.UI_ItemUrl(bzo.icon);
                info.buyGold = 0;
                info.buyDiamond = bzo.priceDiamond;
                info.buyUseGold = false;
                info.buyUseDiamond = true;
                infos.Add(info);
            }
            list.numItems = infos.Count;
        }

        void onClickGoldBuy(EventContext context)
        {
            UnityEngine.Debug.Log("金币购买");
            // data holds the row index set in renderItem, so infos must not have been rebuilt
            // since that render.
            int index = (int)(context.sender as GObject).data;
            ItemInfo info = infos[index];
            // The handler runs before the price is deducted, and refreshList afterwards rebuilds
            // every row and price.
            info.handler(info);
            PlayerData.me.DelGold(info.buyGold);
            new TipFloatWin(GameStrings.BuySuccess);
            refreshList();
        }

        void onClickDiamondBuy(EventContext context)
        {
            UnityEngine.Debug.Log("钻石购买");
            int index = (int)(context.sender as GObject).data;
            ItemInfo info = infos[index];
            info.handler(info);
            PlayerData.me.DelDiamond(info.buyDiamond);
            new TipFloatWin(GameStrings.BuySuccess);
            refreshList();
        }

        /// <summary>
        /// Grants the gold computed for this item in refreshList instead of calculating it again.
        /// </summary>
        void buyTimeItem(ItemInfo info)
        {
            new CongratulationWin(CongratulationItemType.GOLD, info.data);
            PlayerData.me.AddGold(info.data);
        }

        void buyTankBuffPrice(ItemInfo info)
        {
            // Stores the purchased tier's id as the new level, so the next refreshList asks for id
            // + 1.
            PlayerData.me.tankBuffPriceLevel = info.id;
        }

        void buyTankBuffShouYi(ItemInfo info)
        {
            PlayerData.me.tankBuffShouYiLevel = info.id;
        }

        void buyItemShouYi(ItemInfo info)
        {
            ItemBuffShouYi.inst.actived = true;
        }
        void buyItemZengYi(ItemInfo info)
        {
            ItemBuffZengYi.inst.actived = true;
        }
    }
}
