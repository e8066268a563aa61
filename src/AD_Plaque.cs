/*
 * Wraps a named ad as a component that opens it through ADManager when built, unless
 * showAdImmediate is false. Unlike AD_Banner, only the global ad switch gates opening; a guide
 * layer does not block it.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class AD_Plaque : BaseComponent
    {
        private string adName;

        public AD_Plaque(string adName, bool showAdImmediate=true)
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
            if (GameCtrl.isAdEnabled)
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
