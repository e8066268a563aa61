/*
 * Battle defeat window: once its UI is built it records the failure for analytics, plays the
 * defeat sound, clears the ad-granted tank, ammo and scene choices, and attaches a native ad and
 * an interstitial ad. Both ad components are dropped by closeAD, which runs on either button press
 * or when any later window raises WINDOW_OPENED, so they are not left over another window. The
 * back button returns to the main scene; the play button opens the lottery window.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HitBall
{
	public class BattleResultFailWin : BaseWindow
	{
		public BattleResultFailWin()
		{
			// showAd is handed to createUI as a further callback, so the native ad is shown
			// through it rather than directly in onUIComlete.
			createUI("HitBall", "BattleResultFailWinUI", onUIComlete, true, true, true, showAd);
		}

        AD_YuanSheng adYansheng;
        AD_Plaque adPlaque;

		public void onUIComlete()
		{
            GameTJ.Chapter_Fail();
            BattleCtrl.inst.checkPerffectWhileResult();
            GameCtrl.PlayShortSound("Sound_defeat");
			GetChild("btnBack").onClick.Set(onClickBack);
			GetChild("btnPlay").onClick.Set(onClickPlay);
            // The replay button is hidden entirely when the lottery feature is switched off
            // globally, since that button leads to ChouJiangWin.
            GetChild("btnPlay").visible = GameCtrl.isChouJiangEnabled;
            //清空坦克、炮弹战斗buff
            PlayerData.me.ClearUsingTankId_AD();
            PlayerPaoDan.inst.ClearPaoDan_AD();
            PlayerLvCheng.inst.ClearUsingId_AD();

            adYansheng = AddComp(new AD_YuanSheng(GetChild("bannerAD"), AdNames.YUANS_BATTLE_RESULT, false)).asComponent<AD_YuanSheng>();
            adPlaque = AddComp(new AD_Plaque(AdNames.PLAQUE_LEVEL_FAIL, true)).asComponent<AD_Plaque>();
            // GameCtrl sets BaseWindow.eventNameOnOpen to "WINDOW_OPENED"; listening for it lets
            // this window remove its ads when another window opens above it.
            AddEventListener("WINDOW_OPENED", closeAD);
        }

        /// <summary>
        /// Null-conditional calls and nulling the fields make this repeatable: a second call, for
        /// example from a button after WINDOW_OPENED already fired, does nothing.
        /// </summary>
        private void closeAD(object o = null)
        {
            adYansheng?.CloseAD();
            adYansheng = null;
            adPlaque?.CloseAD();
            adPlaque = null;
        }

        void showAd()
        {
            adYansheng?.ShowAD();
        }

        void onClickPlay()
		{
            closeAD();
            Close();
			new ChouJiangWin(true);
		}
		void onClickBack()
		{
            // Skips the closing animation because the scene is replaced straight away by LoadScene
            // below.
            showCloseAnimation = false;
            closeAD();
            Close();
			BattleUI.Close();
			SceneManager.LoadScene("Hitball_Main");
		}
	}
}
