/*
 * A quick-buy button that offers one tank for gold. refresh picks a tank id from a window that
 * ends at the unlock_buy_gold_level of the player's unlocked tank. It prices that tank with
 * BuyTank's rates and sets the button's title and icon. A tap buys the tank when BuyTank allows it
 * and then picks again. The button is enabled only while gold is not less than the price,
 * rechecked on every PLAYER_INFO_UPDATED event.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class MainUI_BtnBuyTank : BaseComponent
    {
        GButton btn;
        int tankId;
        ulong price;

        float priceRate = 1;
        float priceRateTotal = 1;

        public MainUI_BtnBuyTank(GObject obj) : base(obj)
        {
            btn = comp.asButton;
            btn.onClick.Set(onClickMe);
            AddEventListener(EventCallBack.PLAYER_INFO_UPDATED, checkEnabled);
            refresh();
        }

        void onClickMe()
        {
            if (BuyTank.CheckCanGoldBuy(price))
            {
                BuyTank.GoldBuy(tankId, price);
                refresh();
            }
            // The guide event is sent on every tap, whether or not a tank was bought.
            EventManager.GetInstance.DispatchEvent("GUIDE_DONE", (int)GuideId.GUIDE02_BUY_TANK);
        }

        void checkEnabled(object _data =null)
        {
            btn.enabled = !PlayerData.me.gold.LitterThan(price);
        }

        void refresh(object _data = null)
        {
            priceRate = BuyTank.GetPriceRate();

            DOTank tank = DataConfig.GetTank(PlayerData.me.unlockTankId);
            int tankIdMax = tank.unlock_buy_gold_level;
            // The window covers QUICK_BUY_TANK_LIMIT ids ending at tankIdMax and is clamped to
            // start at 1. For example, a max of 7 with a limit of 4 gives ids 4 to 7.
            int tankIdMin = tankIdMax - DataConfig.QUICK_BUY_TANK_LIMIT + 1;
            if (tankIdMin <= 0)
            {
                tankIdMin = 1;
            }
            // After the clamp, this can only happen when tankIdMax is below 1.
            if (tankIdMin > tankIdMax)
            {
                SetVisible(false);
                return;
            }
            tankId = getRandomTank(tankIdMin, tankIdMax);

            tank = DataConfig.GetTank(tankId);
            if (tank == null)
            {
                SetVisible(false);
                return;
            }
            priceRateTotal = BuyTank.GetPriceRateOfTank(tank, priceRate);
            // The product is truncated to a whole number of gold.
            price = (ulong)(tank.buy_gold * priceRateTotal);

            btn.title = new LargeNum(price).ToShortString();
            btn.icon = HitBallUI.UI_ItemUrl(tank.icon);
            checkEnabled();
        }

        /// <summary>
        /// Walks up from the minimum id and returns the first tank whose rated price is at most
        /// half of the next tank's. If none qualifies, it returns tankIdMax, and a missing config
        /// entry returns the minimum. For example, with ids 4, 5 and 6 priced 100, 150 and 400: 100
        /// is not at most 75, but 150 is at most 200, so 5 is returned.
        /// </summary>
        int getRandomTank(int tankIdMin, int tankIdMax)
        {
            if (tankIdMax <= tankIdMin)
            {
                return tankIdMin;
            }

            for (int tankId = tankIdMin; tankId < tankIdMax; tankId++)
            {
                DOTank tank0 = DataConfig.GetTank(tankId);
                DOTank tank1 = DataConfig.GetTank(tankId + 1);
                if (tank0 == null || tank1 == null)
                {
                    return tankIdMin;
                }

                float priceRateTotal0 = BuyTank.GetPriceRateOfTank(tank0, priceRate);
                float priceRateTotal1 = BuyTank.GetPriceRateOfTank(tank1, priceRate);

                float price0 = tank0.buy_gold * priceRateTotal0;
                float price1 = tank1.buy_gold * priceRateTotal1;

                if (price0 <= price1 * 0.5f)
                {
                    return tank0.id;
                }
                if (tank1.id == tankIdMax)
                {
                    return tank1.id;
                }
            }
            return tankIdMin;
        }

        int getRandomTank_Ver0(int tankIdMin, int tankIdMax)
        {
            return Random.Range(tankIdMin, tankIdMax + 1);
        }
    }
}
