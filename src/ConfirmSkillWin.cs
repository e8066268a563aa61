/*
 * Yes/no window that freezes game time while open. Both buttons restore Time.timeScale to 1, close
 * the window, then run their callback.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class ConfirmSkillWin : BaseWindow
    {
        private Callback onYes;
        private Callback onNo;

        public ConfirmSkillWin(Callback onYes, Callback onNo = null) : base()
        {
            this.onYes = onYes;
            this.onNo = onNo;

            this.createUI("HitBall", "ConfirmSkillWinUI", onUIComlete, true, false);
        }

        public void onUIComlete()
        {
            GetChild("btnYes").onClick.Set(() =>
            {
                doClose(onYes);
            });
            GetChild("btnNo").onClick.Set(() =>
            {
                doClose(onNo);
            });
            // Time is stopped only after the UI loads, and stays at 0 until a button is pressed.
            Time.timeScale = 0;
        }

        private void doClose(Callback handler)
        {
            Time.timeScale = 1;
            this.Close();
            if (handler != null)
            {
                handler();
            }
        }
    }
}
