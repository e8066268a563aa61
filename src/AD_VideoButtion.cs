/*
 * Drives a rewarded-video button through event names built from the ad name. The constructor
 * registers listeners for the ready, not-ready, finished and failed events and hides the button.
 * It then asks ADManager whether the ad is ready, or, when ads are disabled, dispatches the ready
 * event itself after a short delay. A ready event shows the button and reports true to the caller.
 * A click sets a playing flag and opens the ad, or fires the finish event directly when ads are
 * off. Finish and fail report to statistics and callbacks only if that flag was set, and both
 * clear it.
 */
using System;
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class AD_VideoButtion : BaseComponent
    {
        /// <summary>
        /// Set on click and cleared by the finish or fail event, so result events that arrive
        /// without a preceding click are ignored.
        /// </summary>
        private bool isAdPlay;
        public bool isReady { get; private set; }
        private string eventNameReadySucc;
        private string eventNameReadyFail;
        private string eventNameFinish;
        private string eventNameFail;
        private string adName;
        private Callback<bool> onAdReady;
        private Callback onAdFinished;
        private Callback onClickPre;

        public AD_VideoButtion(GObject obj, string adName,
            Callback onAdFinished = null, Callback<bool> onAdReady = null, Callback onClickPre = null) : base(obj)
        {
            isReady = false;
            if (string.IsNullOrEmpty(adName))
            {
                adName = "";
            }

            this.adName = adName;
            this.onAdFinished = onAdFinished;
            this.onAdReady = onAdReady;
            this.onClickPre = onClickPre;
            // These names must match the events dispatched for this ad; for adName "dj_mfzs" the
            // ready event is "dj_mfzs_ready_success".
            eventNameReadySucc = adName + "_ready_success";
            eventNameReadyFail = adName + "_ready_fail";
            eventNameFinish = adName + "_video_success";
            eventNameFail = adName + "_video_fail";

            // A null object is allowed, so another control can drive the component purely through
            // onClickMe.
            if (obj != null)
            {
                obj.onClick.Set(onClickMe);
            }

            AddEventListener(eventNameReadySucc, onReady);
            AddEventListener(eventNameReadyFail, onReadyFail);
            AddEventListener(eventNameFinish, onFinish);
            AddEventListener(eventNameFail, onFail);
            SetVisible(false);
            if (!GameCtrl.isAdEnabled)
            {
                // With ads disabled, the ready event is faked after 0.1 seconds so the button
                // still shows.
                this.doOnce(0.1f, (o) =>
                {
                    EventManager.GetInstance.DispatchEvent(eventNameReadySucc);
                });
            }
            else
            {
                try
                {
                    Debug.Log($"@@@@@@@@ VideoAD is ready {adName}");
                    // The answer is expected to arrive later as one of the ready events;
                    // exceptions are only logged, which leaves the button hidden.
                    ADManager.Instance.IsAdReady(adName);
                }
                catch (Exception e)
                {
                    Debug.Log($"@@@@@@@@ VideoAD is ready {adName} : {e.Message}");
                }
            }
        }

        public void SetTitle(string value)
        {
            if (obj != null)
            {
                obj.text = value;
            }
        }

        private void onReady(object o = null)
        {
            isReady = true;
            SetVisible(true);
            onAdReady?.Invoke(true);
            GameTJ.VideoAD_Show(adName);
        }

        private void onReadyFail(object o = null)
        {
            isReady = false;
            SetVisible(false);
            onAdReady?.Invoke(false);
        }

        private void onFinish(object o = null)
        {
            if (isAdPlay)
            {
                GameTJ.VideoAD_Success(adName);
                onAdFinished?.Invoke();
            }

            isAdPlay = false;
        }

        private void onFail(object o = null)
        {
            if (isAdPlay)
            {
                GameTJ.VideoAD_Fail(adName);
            }

            isAdPlay = false;
        }

        public void onClickMe()
        {
            // onClickPre runs before the play flag is set, for example to stop a countdown in the
            // owning window.
            onClickPre?.Invoke();
            isAdPlay = true;
            if (!GameCtrl.isAdEnabled)
            {
                /* 发出一个成功事件，播放 */
                EventManager.GetInstance.DispatchEvent(eventNameFinish);
            }
            else
            {
                try
                {
                    Debug.Log($"@@@@@@@@ VideoAD OpenAd {adName}");
                    GameTJ.VideoAD_Play(adName);
                    ADManager.Instance.OpenAd(adName);
                }
                catch (Exception e)
                {
                    Debug.Log($"@@@@@@@@ VideoAD OpenAd {adName} : {e.Message}");
                }
            }
        }

        public void ShowGreenEffect()
        {
            ShowEffect("Effect_greenButton");
        }

        public void ShowYellowEffect()
        {
            ShowEffect("Effect_yellowButton");
        }

        private void ShowEffect(string effectName)
        {
            // Replaces the "effect" graph's display object with a GoWrapper around a new instance
            // of the named prefab, scaled by 100.
            GameObject effectObj = GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/" + effectName));
            effectObj.transform.localScale = Vector3.one * 100;
            GGraph graph = GetChild("effect").asGraph;
            graph.visible = false;
            graph.displayObject.Dispose();
            graph.SetNativeObject(new GoWrapper(effectObj));
            graph.visible = true;
        }
    }
}
