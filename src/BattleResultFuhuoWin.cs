/*
 * Revive window shown after a failed chapter. It offers a video ad to revive and runs a
 * five-second countdown; if the countdown expires, the window moves on to BattleResultFailWin. The
 * countdown ticks every 0.04 s, pauses while an upper-layer window is showing, and stops when the
 * ad button is clicked. If the ad reports not ready, the window skips straight to the fail window.
 * A finished ad closes this window and calls BattleCtrl.FuHuo.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Callback = SuperFramework.Callback;

namespace HitBall
{
    public class BattleResultFuhuoWin : BaseWindow
    {
        private AD_VideoButtion ad;
        private Controller ctrlAd;
        private GImage circle;
        private GTextField count;
        private float countDownTime;
        private float countDownSeconds = 5;
        private float countDownInterval = 0.04f;

        public BattleResultFuhuoWin() : base()
        {
            this.createUI("HitBall", "BattleResultFuhuoWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            ctrlAd = view.GetController("ad");
            ctrlAd.selectedIndex = 0;
            ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"),
                "level_fail_mfzs",
                onAdPlayed, onAdReady, onClickAdButton
                )).asComponent<AD_VideoButtion>();
            ad.ShowGreenEffect();

            GetChild("btnGo").onClick.Set(onClickGo);
            circle = GetChild("circle").asImage;
            count = GetChild("count").asTextField;
            count.text = "";
            this.doLoopBegin(countDownInterval, doCountDown);
        }

        private void closeAD(object o = null)
        {
        }

        private void onClickGo()
        {
            closeAD();
            CloseImmediate();
            new BattleResultFailWin();
        }

        private void onAdReady(bool isReady)
        {
            if (isReady)
            {
                ctrlAd.selectedIndex = 1;
            }
            else
            {
                onClickGo();
            }
        }

        private void onAdPlayed()
        {
            closeAD();
            Close();
            BattleCtrl.inst.FuHuo();
        }

        private void onClickAdButton()
        {
            // Stopping the countdown on click keeps it from closing the window while the video
            // plays.
            this.clearTimer(doCountDown);
        }

        private void doCountDown(object o = null)
        {
            if (GameCtrl.isShowingLayerUpperWindow)
            {
                return;
            }

            if (countDownTime >= countDownSeconds)
            {
                circle.fillAmount = 0;
                count.text = "0";
                this.clearTimer(doCountDown);
                onClickGo();
                return;
            }

            // Example: after 1.0 s has elapsed, fillAmount is (5 - 1) / 5 = 0.8 and the label
            // shows ceil(5 × 0.8) = 4. The sound plays each time that digit changes.
            circle.fillAmount = (countDownSeconds - countDownTime) / countDownSeconds;
            string ss = Mathf.Ceil(countDownSeconds * circle.fillAmount).ToString();
            if (ss != count.text)
            {
                GameCtrl.PlayShortSound("Sound_comeBack");
            }

            count.text = ss;
            countDownTime += countDownInterval;
        }
    }
}
