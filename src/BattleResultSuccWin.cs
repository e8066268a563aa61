/*
 * Chapter-complete window. When the UI is ready, it credits the base diamond reward, calls the _AD
 * clear methods on the player, shell and lvcheng stores, and shows a claim button plus a video
 * button offering three times the reward. Claiming, or finishing the video, opens a
 * CongratulationWin whose callback returns to the main scene; the video path adds twice the base
 * reward on top. A native ad and a plaque ad are created here and closed once, on either path or
 * when a WINDOW_OPENED event arrives.
 */
using FairyGUI;
using SuperFramework;
using SuperFramework.FairyGUI3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Callback = SuperFramework.Callback;

namespace HitBall
{
    public class BattleResultSuccWin : BaseWindow
    {
        private AD_VideoButtion ad;
        private Controller ctrlAd;
        private AD_YuanSheng adYansheng;
        private AD_Plaque adPlaque;
        private Controller state;
        private GLabel diam;
        private GButton btnGet;
        private LargeNum diamonCount;
        private PlayerGoldDiam goldDiam;

        public BattleResultSuccWin() : base()
        {
            this.createUI("HitBall", "BattleResultSuccWinUI", onUIComlete, true, true, true, showAd);
        }

        public void onUIComlete()
        {
            BattleCtrl.inst.checkPerffectWhileResult();
            this.state = this.view.GetController("state");
            this.state.selectedIndex = 0;
            this.btnGet = GetChild("btnGet").asButton;
            this.btnGet.onClick.Set(onClickGet);
            this.btnGet.title = "x" + DataConfig.DIAMOND_CHAPTER_FINISHED;

            this.goldDiam = this.AddComp(new PlayerGoldDiam(this.GetChild(this.mainView, "gold_diam"), false,
                false)).asComponent<PlayerGoldDiam>();

            ctrlAd = view.GetController("ad");
            ctrlAd.selectedIndex = 0;
            ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"),
                "level_win_mfzs",
                onAdPlayed, onAdReady
            )).asComponent<AD_VideoButtion>();
            ad.SetTitle("x" + (DataConfig.DIAMOND_CHAPTER_FINISHED * 3));
            ad.ShowGreenEffect();

            diam = GetChild("diam").asLabel;
            diam.title = "x" + DataConfig.DIAMOND_CHAPTER_FINISHED;

            // Holds the balance from before the AddDiamond call below, and is passed to both
            // CongratulationWin calls.
            diamonCount = new LargeNum(PlayerData.me.diamond);

            PlayerData.me.AddDiamond(DataConfig.DIAMOND_CHAPTER_FINISHED);
            PlayerData.me.ClearUsingTankId_AD();
            PlayerPaoDan.inst.ClearPaoDan_AD();
            PlayerLvCheng.inst.ClearUsingId_AD();

            // Built with showAdImmediate false; it is shown later through the showAd hook given to
            // createUI.
            adYansheng = AddComp(new AD_YuanSheng(GetChild("bannerAD"), "yuans", false)
            ).asComponent<AD_YuanSheng>();
            adPlaque = AddComp(new AD_Plaque("level_win")
            ).asComponent<AD_Plaque>();
            // Any other window opening closes both ads.
            AddEventListener("WINDOW_OPENED", closeAD);

            PlayerLvCheng.Info newLvCheng = PlayerLvCheng.inst.GetTipUnlock();
            if (newLvCheng != null)
            {
                new NewLvChengWin(newLvCheng);
                PlayerLvCheng.inst.DoGiveTip(newLvCheng.id);
            }
        }

        private void closeAD(object o = null)
        {
            // The fields are nulled after closing, so repeat calls do nothing.
            if (this.adYansheng != null)
            {
                this.adYansheng.CloseAD();
                this.adYansheng = null;
            }

            if (this.adPlaque != null)
            {
                this.adPlaque.CloseAD();
                this.adPlaque = null;
            }
        }

        private void showAd()
        {
            if (this.adYansheng != null)
            {
                this.adYansheng.ShowAD();
            }
        }

        private void onAdReady(bool isReady)
        {
            if (!isReady)
            {
                return;
            }

            ctrlAd.selectedIndex = 1;
        }

        private void onAdPlayed()
        {
            closeAD();
            state.selectedIndex = 1;
            // Example: with a base of 10, diam2 is 20 and the window shows 30. Only 20 is added
            // here, since the base 10 was credited when the window opened.
            ulong diam2 = DataConfig.DIAMOND_CHAPTER_FINISHED * 2;
            ulong diamAll = DataConfig.DIAMOND_CHAPTER_FINISHED + diam2;
            new CongratulationWin(CongratulationItemType.DIAMOND, diamAll, diamonCount,
                (CongratulationItemType t, ulong v) =>
                {
                    backToMain();
                }
            );
            PlayerData.me.AddDiamond(diam2);
        }

        private void onClickGet()
        {
            closeAD();
            state.selectedIndex = 1;
            new CongratulationWin(CongratulationItemType.DIAMOND, DataConfig.DIAMOND_CHAPTER_FINISHED, diamonCount,
                (CongratulationItemType t, ulong v) =>
                {
                    backToMain();
                }
            );
        }

        private void backAfterGet()
        {
            closeAD();
            backToMain();
        }

        private void backToMain()
        {
            showCloseAnimation = false;
            this.Close();
            BattleUI.Close();
            SceneManager.LoadScene("Hitball_Main");
        }
    }
}
