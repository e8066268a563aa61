/*
 * Loading window whose progress bar is driven by a 0–1 fraction.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
    public class LoadingWin : BaseWindow
    {
        private const float minProgressRate = 0.1f;

        private GProgressBar progress;

        public LoadingWin()
        {
            createUI("HitBall", "LoadingWinUI", onUIComlete, true, false, false);
        }

        public void onUIComlete()
        {
            progress = GetChild("progress").asProgress;
            Set(0);
        }

        /// <summary>
        /// Values below 0.1 are raised to 0.1, so Set(0) fills a tenth of progress.max.
        /// </summary>
        public void Set(float percent)
        {
            if (percent < minProgressRate)
            {
                percent = minProgressRate;
            }
            progress.value = percent * progress.max;
        }
    }
}
