/*
 * Pause window that sets Time.timeScale to 0 and opens a "pause" plaque ad once loaded. Resume and
 * Back both close the ad, restore time scale 1 and close the window; Back then runs onBack.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class PauseWin : BaseWindow
    {
        private Callback onBack;
        private AD_Plaque adPlaque;

        public PauseWin(Callback onBack) : base()
        {
            this.onBack = onBack;
            this.createUI("HitBall", "PauseWinUI", onUIComlete, true, false);
        }

        public void onUIComlete()
        {
            GetChild("btnResume").onClick.Set(onClickResume);
            GetChild("btnBack").onClick.Set(onClickBack);
            Time.timeScale = 0;
            adPlaque = AddComp(new AD_Plaque("pause")).asComponent<AD_Plaque>();
        }

        private void closeAD(object o = null)
        {
            this.adPlaque?.CloseAD();
            this.adPlaque = null;
        }

        private void onClickBack()
        {
            closeAD();
            Time.timeScale = 1;
            this.Close();
            // The callback runs last, after the time scale is restored and the window has closed.
            onBack?.Invoke();
        }

        private void onClickResume()
        {
            closeAD();
            Time.timeScale = 1;
            this.Close();
        }
    }
}
