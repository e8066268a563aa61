/*
 * Wraps a named ad as a component that opens it through ADManager when built, unless
 * showAdImmediate is false. Opening is skipped while ads are disabled or a guide layer is showing.
 */
using UnityEngine;

namespace HitBall
{
    public class AD_Banner: BaseComponent
    {
        private string adName;

        public AD_Banner(string adName, bool showAdImmediate=true)
        {
            if (string.IsNullOrEmpty(adName))
            {
                adName = "";
            }
            this.adName = adName;
            if (showAdImmediate)
            {
                ShowAD();
            }
        }

        public void ShowAD()
        {
            if (GameCtrl.isAdEnabled && !GameCtrl.isShowingLayerGuide)
            {
                ADManager.Instance.OpenAd(adName);
            }
        }

        public void CloseAD()
        {
            ADManager.Instance.CloseAd(adName);
        }
    }
}
