/*
 * Help window that loads ChouJiangHelpWinUI and closes when its nested win/btnClose button is
 * clicked.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class ChouJiangHelpWin : BaseWindow
    {
        public ChouJiangHelpWin() : base()
        {
            this.createUI("HitBall", "ChouJiangHelpWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GetChild("win/btnClose").onClick.Set(this.Close);
        }
    }
}
