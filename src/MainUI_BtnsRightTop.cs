/*
 * Wires the right-top buttons, each of which opens its own window. The show controller page is
 * chosen from the player's level and GameCtrl.isChouJiangEnabled. The sign button keeps shaking
 * while today's sign-in is not done. The constructor also opens SignWin once by itself when
 * SignWin.showed is false, the player has not signed today, and the sell guide is done.
 */
using FairyGUI;

namespace HitBall
{
	public class MainUI_BtnsRightTop : BaseComponent
	{
        Controller show;

        public MainUI_BtnsRightTop(GObject obj) : base(obj)
        {
            show = comp.GetController("show");
            GetChild("btnTime").onClick.Set(() => new ShopTimeItemWin());
            GetChild("btnSign").onClick.Set(() => new SignWin());
            GetChild("btnChoujiang").onClick.Set(() => new ChouJiangWin(false));
            GetChild("btnLvCheng").onClick.Set(() => new LvChengWin());

            showButtonsOnLevelUp();
            shakeSign();
			autoShowSignWin();
        }

		void autoShowSignWin(object o = null) {
			if (!SignWin.showed && !PlayerSignIn.inst.signedToday && PlayerGuide.inst.isGuideDone((int)GuideId.GUIDE04_SELL)) {
				new SignWin();
			}
		}

        public void showButtonsOnLevelUp()
        {
            int level = PlayerData.me.level;
            if (level >= DataConfig.TIME_ITEM_NEED_LEVEL)
            {
                // The level check against TIME_ITEM_NEED_LEVEL comes first, giving page 2 with the
                // ChouJiang flag on or 3 with it off. From level 5 the pages are 1 or 0, and below
                // that the page is always 0.
                show.selectedIndex = GameCtrl.isChouJiangEnabled ? 2 : 3;
                return;
            }
            if (level >= 5)
            {
                show.selectedIndex = GameCtrl.isChouJiangEnabled ? 1 : 0;
                return;
            }
            show.selectedIndex = 0;
        }

        void shakeSign()
        {
            if (PlayerSignIn.inst.signedToday)
            {
                return;
            }
            // shakeSign is its own completion callback, so the transition replays until
            // signedToday becomes true.
            comp.GetTransition("shakeSign").Play(shakeSign);
        }
    }
}
