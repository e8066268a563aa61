/*
 * Shows a reward that was just granted. Its type picks the controller page, which gold/diamond
 * counter is shown, and the name and amount text, and then a particle effect plays. The two
 * constructors differ only in whether amoutShow is given for the counter. Both leave all UI work
 * to onUIComlete. Pressing OK hides the button. For gold or diamond it first plays a fly animation
 * and an effect before doClose; other types close at once. doClose closes the window and then
 * passes the type and amount to the optional callback.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
	/// <summary>
	/// 显示获得的奖励
	/// </summary>
	public class CongratulationWin : BaseWindow
	{
        PlayerGoldDiam goldDiam;
        /// <summary>
        /// This may be null. It is invoked only after Close, from doClose.
        /// </summary>
        Callback<CongratulationItemType, ulong> callback;

        CongratulationItemType itemType;
        ulong amount;
        LargeNum amoutShow;
        /// <summary>
        /// This is true only from the constructor that takes amoutShow. It guards the SetGold and
        /// SetDiamond calls, so amoutShow is read only when it was supplied.
        /// </summary>
        bool setAmountShow;

        string urlIcon;

        public CongratulationWin(CongratulationItemType itemType, ulong amount, LargeNum amoutShow,
            Callback<CongratulationItemType, ulong> callback = null, string urlIcon = null)
        {
            this.itemType = itemType;
            this.amount = amount;
            this.amoutShow = amoutShow;
            this.setAmountShow = true;
            this.callback = callback;
            this.urlIcon = urlIcon;
            createUI("HitBall", "CongratulationWinUI", onUIComlete);
        }

        public CongratulationWin(CongratulationItemType itemType, ulong amount,
            Callback<CongratulationItemType, ulong> callback = null, string urlIcon = null)
        {
            this.itemType = itemType;
            this.amount = amount;
            this.setAmountShow = false;
            this.callback = callback;
            this.urlIcon = urlIcon;
            createUI("HitBall", "CongratulationWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GameCtrl.PlayShortSound("Sound_congratulation");
            goldDiam = AddComp(new PlayerGoldDiam(GetChild(mainView, "gold_diam"), true)).asComponent<PlayerGoldDiam>();
            string title = "";
            // An amount of 0 leaves the amount text empty. Otherwise the text is "x" followed by
            // LargeNum's short form of the amount.
            string numTitle = amount > 0 ? "x" + LargeNum.ToShortString(amount) : "";
            switch (itemType)
            {
                case CongratulationItemType.GOLD:
                    // The two flags are swapped between the gold and diamond cases; buff items and
                    // tanks pass false for both.
                    goldDiam.SetShow(false, true);
                    if (setAmountShow)
                    {
                        goldDiam.SetGold(amoutShow);
                    }
                    break;
                case CongratulationItemType.DIAMOND:
                    goldDiam.SetShow(true, false);
                    if (setAmountShow)
                    {
                        goldDiam.SetDiamond(amoutShow);
                    }
                    break;
                case CongratulationItemType.ITEM_SHOUYI:
                    goldDiam.SetShow(false, false);
                    title = ItemBuffShouYi.inst.name;
                    // Buff items clear the amount text. Tanks do the same, but carry their amount
                    // in the title through the tanksAmount format instead.
                    numTitle = "";
                    break;
                case CongratulationItemType.ITEM_ZENGYI:
                    goldDiam.SetShow(false, false);
                    title = ItemBuffZengYi.inst.name;
                    numTitle = "";
                    break;
                // ITEM_TIME keeps the defaults: an empty title, the amount text from the amount,
                // and the counter left as it was.
                case CongratulationItemType.ITEM_TIME:
                    break;
                case CongratulationItemType.TANK:
                    goldDiam.SetShow(false, false);
                    title = string.Format(GameStrings.Get("tanksAmount"), amount);
                    numTitle = "";
                    break;
            }
            GetChild("btnOK").onClick.Set(onClickOK);

            // As in the other reward windows, the enum value is the controller page index.
            comp.GetController("itemType").selectedIndex = (int)itemType;
            GetChild("amount").text = numTitle;
            GetChild("name").text = title;

            if (!string.IsNullOrEmpty(urlIcon))
            {
                GetChild("icon").asLoader.url = urlIcon;
            }

            GGraph graph = GetChild("effect").asGraph;
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_congratulation"));
            go.transform.localPosition = new Vector3(0, 0, 1000);
			go.transform.localScale = Vector3.one * 160;
            graph.displayObject.Dispose();
            graph.SetNativeObject(new GoWrapper(go));
        }

        void onClickOK()
        {
            // Hiding the button stops a second press from starting another fly animation while one
            // is playing.
            GetChild("btnOK").visible = false;
            GLoader loader = GetChild("fly").asLoader;
            if (itemType == CongratulationItemType.DIAMOND)
            {
                // doClose runs only after both the fly callback and the effect callback have
                // completed.
                goldDiam.flyDiamond(loader, ()=> {
                    goldDiam.ShowEffectDiamond(doClose);
                });
                return;
            }
            if (itemType == CongratulationItemType.GOLD)
            {
                goldDiam.flyGold(loader, ()=> {
                    goldDiam.ShowEffectGold(doClose);
                });
                return;
            }
            doClose();
        }

        void doClose()
        {
            Close();
            callback?.Invoke(itemType, amount);
        }
    }
}
