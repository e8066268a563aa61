/*
 * Brief result popup after a sub-chapter clear. It picks one of five display states from the total
 * and remaining ammo, then closes itself after 1.5 seconds and runs the optional callback.
 */
using System;
using Callback = SuperFramework.Callback;
using UnityEngine;
using UnityEngine.SceneManagement;
using Controller = FairyGUI.Controller;

namespace HitBall
{
    public class BattleResultGuliWin : BaseWindow
    {
        private Callback callbackOnClose;

        public BattleResultGuliWin(Callback callbackOnClose = null) : base()
        {
            this.callbackOnClose = callbackOnClose;
            this.createUI("HitBall", "BattleResultGuliWinUI", onUIComlete, false);
        }

        public void onUIComlete()
        {
            GameCtrl.PlayShortSound("Sound_fighting");
            int total = BattleCtrl.inst.ammoTotal;
            int left = BattleCtrl.inst.ammoCount;
            Controller ctrl = comp.GetController("show");
            // Order matters: zero or one ammo left wins over the spent-shot checks. For example,
            // with total 10, left 8 gives index 1, left 9 gives index 0 and left 5 gives index 2.
            if (left == 0)
            {
                ctrl.selectedIndex = 4;
            }
            else if (left == 1)
            {
                ctrl.selectedIndex = 3;
            }
            else if (total == left + 2)
            {
                ctrl.selectedIndex = 1;
            }
            else if (total == left + 1)
            {
                ctrl.selectedIndex = 0;
            }
            else
            {
                ctrl.selectedIndex = 2;
            }

            this.doOnce(1.5f, onClose);
        }

        private void onClose(object o = null)
        {
            this.Close();
            // Exceptions from the callback are swallowed and only logged.
            try
            {
                this.callbackOnClose?.Invoke();
            }
            catch (Exception e)
            {
                Debug.Log("提前退出场景。");
            }
        }
    }
}
