/*
 * Notice window for a newly unlocked PlayerLvCheng entry. It plays an inform sound, shows the
 * entry's icon and name from the given info, and closes on OK.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class NewLvChengWin : BaseWindow
    {
        private PlayerLvCheng.Info info;

        public NewLvChengWin(PlayerLvCheng.Info info) : base()
        {
            this.info = info;
            this.createUI("HitBall", "NewLvChengWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GameCtrl.PlayShortSound("Sound_inform");
            GetChild("btnOK").onClick.Set(this.Close);
            GetChild("show").asLabel.icon = HitBallUI.UI_ItemUrl(info.lvCheng.icon);
            GetChild("name").text = info.lvCheng.name;
        }
    }
}
