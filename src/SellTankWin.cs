/*
 * Asks the player to confirm selling the tank on a given plane and reports the answer through the
 * sell callback. Both buttons close the window first and then pass true or false.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
    public class SellTankWin : BaseWindow
    {
        public SellTankWin(int planeId, Callback<bool> sell)
        {
            this.planeId = planeId;
            this.sell = sell;
            createUI("HitBall", "SellTankWinUI", onUIComlete);
        }

        private int planeId;
        private Callback<bool> sell;

        public void onUIComlete()
        {
            GameCtrl.PlayShortSound("Sound_inform");

            GetChild("btnOK").onClick.Set(() => { Close(); sell(true); });
            GetChild("btnCancel").onClick.Set(() => { Close(); sell(false); });
            PlayerTank pt = PlayerData.me.GetTankByPlaneId(planeId);
            // If that plane has no tank, the window closes and sell is never called.
            if (pt.tank == null)
            {
                Close();
                return;
            }

            GetChild("tank").asLoader.url = HitBallUI.UI_ItemUrl(pt.tank.icon);
            GetChild("level").text = "Lv." + pt.tank.id;
        }
    }
}
