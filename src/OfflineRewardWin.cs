/*
 * Shows one offline-earnings reward window, which grants the stored gold either directly or
 * tripled after a rewarded video. A static reference keeps at most one window open, and creating
 * another first auto-claims the previous window's gold. Every claim path goes through onClose,
 * which disables both buttons and clears that reference before any gold is added.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
    public class OfflineRewardWin : BaseWindow
    {
        public OfflineRewardWin(ulong gold)
        {
            // A window that is still open is claimed at base value, so its gold is not lost when
            // the window is replaced.
            if (openWin != null)
            {
                openWin.autoGet();
            }

            openWin = this;

            this.gold = gold;

            createUI("HitBall", "OfflineRewardWinUI", onUIComlete);
        }

        AD_VideoButtion ad;
        Controller ctrlAd;

        private static OfflineRewardWin openWin;

        private void onUIComlete()
        {
            GameCtrl.PlayShortSound("Sound_inform");

            LargeNum g1 = new LargeNum(gold);
            btnGet = GetChild("btnGet").asButton;
            btnGet.onClick.Set(onClickGet);
            btnGet.title = "x" + g1.ToShortString();

            // Index 0 stays selected until onAdReady reports a loaded video, and then it switches
            // to 1.
            ctrlAd = view.GetController("ad");
            ctrlAd.selectedIndex = 0;

            LargeNum gAd = new LargeNum(gold);

            ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"), "double_mfzs", onAdPlayed, onAdReady)).asComponent<AD_VideoButtion>();

            // The ad title shows the gold added three times, which matches the gold * 3 granted in
            // onAdPlayed; for example, a base of 500 shows x1500.
            ad.SetTitle("x" + g1.Add(gAd).Add(gAd).ToShortString());
        }

        private void onClose()
        {
            // Disabling both buttons before closing stops a second click from claiming the reward
            // twice.
            btnGet.enabled = false;
            ad.SetEnabled(false);

            openWin = null;

            Close();
        }

        ulong gold;

        GButton btnGet;
        void onClickGet()
        {
            onClose();

            new CongratulationWin(CongratulationItemType.GOLD, gold, (t, v) =>
            {

            });

            PlayerData.me.AddGold(gold);
        }

        void onAdReady(bool isReady)
        {
            if (!isReady)
            {
                return;
            }

            ctrlAd.selectedIndex = 1;
        }

        void onAdPlayed()
        {
            onClose();

            ulong gNew = gold * 3;
            new CongratulationWin(CongratulationItemType.GOLD, gNew, (t, v) =>
            {

            });

            PlayerData.me.AddGold(gNew);
        }

        /// <summary>
        /// Only the constructor of a newer window calls this, and it grants the base gold without a
        /// congratulation popup.
        /// </summary>
        void autoGet()
        {
            onClose();

            PlayerData.me.AddGold(gold);
        }
    }
}
