using System;

namespace HitBall
{
    /// <summary>
    /// Buying tanks: the price buff lowers gold prices, each gold purchase of a tank raises its
    /// next price by TANK_PRICE_GROWTH.
    /// </summary>
    public static class BuyTank
    {
        public static float GetPriceRate()
        {
            var buff = DataConfig.GetTankPriceBuff(PlayerData.me.tankBuffPriceLevel);
            return buff != null ? buff.rate : 1f;
        }

        public static float GetPriceRateOfTank(DOTank tank, float rate)
        {
            return rate * (float)Math.Pow(DataConfig.TANK_PRICE_GROWTH, GameData.GetInt("tank_buys_" + tank.id));
        }

        public static bool CheckCanGoldBuy(ulong price)
        {
            return Check(PlayerData.me.gold, price, GameStrings.NeedMoreGold);
        }

        public static bool CheckCanDiamondBuy(ulong price)
        {
            return Check(PlayerData.me.diamond, price, GameStrings.NeedMoreDiamond);
        }

        // False, with a tip, when there is no empty plane or not enough money.
        static bool Check(LargeNum have, ulong price, string tipNoMoney)
        {
            string tip = !PlayerData.me.HaveEmptyPlane() ? GameStrings.NeedMorePlane
                : have.LitterThan(price) ? tipNoMoney : null;
            if (tip == null)
            {
                return true;
            }
            new TipFloatWin(tip);
            return false;
        }

        // showTip: tell the player it worked (the shop does, the quick-buy button does not).
        public static void GoldBuy(int tankId, ulong price, bool showTip = false)
        {
            PlayerData.me.DelGold(price);
            GameData.SetInt("tank_buys_" + tankId, GameData.GetInt("tank_buys_" + tankId) + 1);
            Bought(tankId, showTip);
        }

        public static void DiamondBuy(int tankId, ulong price)
        {
            PlayerData.me.DelDiamond(price);
            Bought(tankId, true);
        }

        static void Bought(int tankId, bool showTip)
        {
            PlayerData.me.AddTank(tankId);
            EventManager.GetInstance.DispatchEvent("PLAYER_TANK_BUYED", tankId);
            if (showTip)
            {
                new TipFloatWin(GameStrings.BuySuccess);
            }
        }
    }
}
