/*
 * Shows the free-gold amount and grants the amount cached by refresh when onClickPlay is called.
 * It then notifies onGot and reloads the amount.
 */
using FairyGUI;

namespace HitBall
{
    public class ShopFreeGold : BaseComponent
    {
        public GButton btnPlay { get; private set; }

        ulong freeGold;
        Callback onGot;
        public ShopFreeGold(GObject obj, Callback onGot) : base(obj)
        {
            this.onGot = onGot;
            btnPlay = GetChild("btnPlay").asButton;
            refresh();
        }

        void refresh()
        {
            freeGold = PlayerFreeGold.inst.GetAmount();
            GetChild("amount").text = "x" + LargeNum.ToShortString(freeGold);
        }

        public void onClickPlay()
        {
            // Acts only while ShopWin_opt is 0, which is also the default when the key is unset.
            if (GameData.GetInt("ShopWin_opt", 0) != 0)
            {
                return;
            }

            PlayerFreeGold.inst.DoGet();
            new CongratulationWin(CongratulationItemType.GOLD, freeGold);
            PlayerData.me.AddGold(freeGold);

            onGot?.Invoke();

            refresh();
        }
    }
}
