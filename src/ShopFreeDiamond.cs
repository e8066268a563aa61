/*
 * Shows the free-diamond amount and grants it when the owner's rewarded video completes and calls
 * onClickPlay. freeDiam is cached by refresh, so the grant uses the amount on screen.
 */
using FairyGUI;

namespace HitBall
{
    public class ShopFreeDiamond : BaseComponent
    {
        public GButton btnPlay { get; private set; }

        ulong freeDiam;
        Callback onGot;
        public ShopFreeDiamond(GObject obj, Callback onGot) : base(obj)
        {
            this.onGot = onGot;
            btnPlay = GetChild("btnPlay").asButton;
            refresh();
        }

        void refresh()
        {
            freeDiam = PlayerFreeDiamond.inst.GetAmount();
            GetChild("amount").text = "x" + LargeNum.ToShortString(freeDiam);
        }

        public void onClickPlay()
        {
            // Acts only when ShopWin_opt equals 1; any other value, including the default 0, makes
            // the call do nothing.
            if (GameData.GetInt("ShopWin_opt", 0) != 1)
            {
                return;
            }

            PlayerFreeDiamond.inst.DoGet();
            new CongratulationWin(CongratulationItemType.DIAMOND, freeDiam);

            PlayerData.me.AddDiamond(freeDiam);

            onGot?.Invoke();

            refresh();
        }
    }
}
