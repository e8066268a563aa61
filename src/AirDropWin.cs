/*
 * Shows the reward window for a collected air drop. When the layout is built it rolls one of three
 * rewards and shows its name, diamond price and a particle effect. The player gets the reward
 * either by paying that price or by watching an ad. randomItem fills itemType, priceDiamond and
 * itemName, which showItem displays and doGetItem later reads. doGetItem hands the grant to one
 * get method, which opens a CongratulationWin and applies the reward; it then takes diamonds only
 * for a nonzero price and closes the window.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
	/// <summary>
	/// 获得空投时的窗口
	/// </summary>
	public class AirDropWin : BaseWindow
	{
        AD_VideoButtion ad;

        CongratulationItemType itemType;
        uint priceDiamond;
        string itemName;

        GTextField tip;
        GButton btnBuy;

        public AirDropWin()
        {
            // onUIComlete is handed to createUI, and all child lookups and wiring happen inside
            // it.
            createUI("HitBall", "AirDropWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GetChild(mainView, "btnBack").onClick.Set(Close);
            tip = GetChild("tip").asTextField;
            btnBuy = GetChild("btnBuy").asButton;
            btnBuy.onClick.Set(onClickBuy);

            // The reward is rolled here, before the ad button exists, so itemType is already set
            // whenever onAdPlayed can fire.
            showItem();
            // A finished ad grants the same rolled reward through onAdPlayed, with no diamond
            // cost.
            ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"),
                "buff_mfzs", onAdPlayed)).asComponent<AD_VideoButtion>();
        }

        void showItem()
        {
            randomItem();
            btnBuy.title = priceDiamond + "";
            tip.text = itemName;
            // The enum value is used directly as the controller page, so the enum order must match
            // the pages of the itemType controller.
            comp.GetController("itemType").selectedIndex = (int)itemType;

            GGraph graph = GetChild("effect").asGraph;
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_congratulation"));
            go.transform.localPosition = new Vector3(0, 0, 1000);
			go.transform.localScale = Vector3.one * 160;
            // The graph's own display object is disposed and replaced by a wrapper around the
            // instantiated effect.
            graph.displayObject.Dispose();
            graph.SetNativeObject(new GoWrapper(go));
        }

        void randomItem()
        {
            // f is drawn from 0 to 100. Up to 40 gives ShouYi for 10 diamonds, above 40 up to 80
            // gives ZengYi for 5, and anything above 80 gives tanks for 5. For example, f = 63.2
            // fails the first test and passes the second, so it gives ZengYi.
            float f = UnityEngine.Random.Range(0f, 100f);
            float r = 40;
            if (f <= r)
            {
                priceDiamond = 10;
                itemName = ItemBuffShouYi.inst.name;
                itemType = CongratulationItemType.ITEM_SHOUYI;
                return;
            }
            r += 40;
            if (f <= r)
            {
                priceDiamond = 5;
                itemName = ItemBuffZengYi.inst.name;
                itemType = CongratulationItemType.ITEM_ZENGYI;
                return;
            }
            priceDiamond = 5;
            // The count 4 in the text matches the amount that getTank adds.
            itemName = string.Format(GameStrings.Get("tanksAmount"), 4);
            itemType = CongratulationItemType.TANK;
        }

        void onClickBuy()
        {
            GameTJ.CustomEvent("tap_buff_diamond");
            doGetItem(priceDiamond);
        }

        void onAdPlayed()
        {
            doGetItem(0);
        }

        /// <summary>
        /// ITEM_TIME and any unlisted type return before charging or closing, so the window stays
        /// open and nothing is granted.
        /// </summary>
        void doGetItem(uint priceDiam = 0) {
            switch (itemType) {
                case CongratulationItemType.ITEM_SHOUYI:
                    getShouYi();
                    break;
                case CongratulationItemType.ITEM_ZENGYI:
                    getZengYi();
                    break;
                case CongratulationItemType.TANK:
                    getTank();
                    break;
                case CongratulationItemType.ITEM_TIME:
                    return;
                default:
                    return;
            }
            // The reward is applied before diamonds are taken. onAdPlayed passes 0, so ad grants
            // skip the deduction.
            if (priceDiam > 0)
            {
                PlayerData.me.DelDiamond(priceDiam);
            }
            Close();
        }

        void getDiamond()
        {
            ulong amount = 100;
            new CongratulationWin(CongratulationItemType.DIAMOND, amount);
            PlayerData.me.AddDiamond(amount);
        }

        void getShouYi()
        {
            new CongratulationWin(CongratulationItemType.ITEM_SHOUYI, 5);
            ItemBuffShouYi.inst.actived = true;
        }

        void getZengYi()
        {
            new CongratulationWin(CongratulationItemType.ITEM_ZENGYI, 2);
            ItemBuffZengYi.inst.actived = true;
        }

        void get24Hour()
        {
            ulong amount = PlayerData.me.CalcTimeItemGold(2);
            new CongratulationWin(CongratulationItemType.GOLD, amount);
            PlayerData.me.AddGold(amount);
        }

        void get48Hour()
        {
            ulong amount = PlayerData.me.CalcTimeItemGold(3);
            new CongratulationWin(CongratulationItemType.GOLD, amount);
            PlayerData.me.AddGold(amount);
        }

        void getTank()
        {
            ulong amount = 4;

            // The tank id is one above randomTank_level_1 of the random-tank record for the
            // player's unlocked tank id. The loop adds that tank four times, each with state
            // GoldBoxed.
            int id = DataConfig.GetRandomTank(PlayerData.me.unlockTankId).randomTank_level_1 + 1;
            DataConfig.GetTank(id);
            new CongratulationWin(CongratulationItemType.TANK, amount);
            for (uint i = 0; i < amount; i++)
            {
                Debug.Log(id);
                PlayerData.me.AddTank(id, TankState.GoldBoxed, true);
            }
        }
    }
}
