/*
 * Popup for the newly unlocked tank, PlayerData.me.unlockTankId. When its layout loads it reports
 * the new-tank guide step done and fills in the tank's icon, name, power and free diamonds. When
 * diamonds are granted, OK flies them to the counter and credits them; otherwise OK just closes.
 * Closing dispatches GUIDE_NEXT, which lets MainUI_Guide open the next guide.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	public class NewTankWin : BaseWindow{
		
		GButton btnOK;
		uint diamondCount;
		private PlayerGoldDiam goldDiam;

		public NewTankWin(){
			createUI("HitBall","NewTankWinUI",onUIComlete);
		}

		public void onUIComlete(){
			GameCtrl.PlayShortSound("Sound_inform");			

			// MainUI_Guide does not open the next guide for this step; it waits for the GUIDE_NEXT
			// sent in onClose.
			EventManager.GetInstance.DispatchEvent("GUIDE_DONE", (int)GuideId.GUIDE03_NEW_TANK);
			
			btnOK = GetChild("btnOK").asButton;
			
			DOTank DoTank = DataConfig.GetTank(PlayerData.me.unlockTankId);
			if(DoTank==null){
				// With no tank data the window closes at once, so no GUIDE_NEXT is dispatched.
				Close();
				return;
			}
			
			goldDiam = AddComp(new PlayerGoldDiam(GetChild(mainView, "gold_diam"),true,false)).asComponent<PlayerGoldDiam>();
			
			diamondCount = (uint)DoTank.freeDiamond_newTank;
			
			GetChild("tank").asLoader.url=HitBallUI.UI_ItemUrl(DoTank.icon);
			GetChild("name").text = DoTank.id+"";
			GetChild("diam").asLabel.title="x"+LargeNum.ToShortString(diamondCount);
			GetChild("power").asProgress.value=DataConfig.GetTankPower(DoTank.id);
			// Controller page 0 hides the diamond reward; page 1 shows it.
			if(DoTank.freeDiamond_newTank <= 0){
				view.GetController("haveDiam").selectedIndex=0;
				btnOK.onClick.Set(onClose);
			}else{
				view.GetController("haveDiam").selectedIndex=1;
				btnOK.onClick.Set(flyDiamond);
				goldDiam.SetShow(true,false);
			}
		}

		private void onClose(){
			Close();
			EventManager.GetInstance.DispatchEvent("GUIDE_NEXT",null);
		}
		
		private void flyDiamond(){
			btnOK.visible=false;
			
			GLoader diamIcon = GetChild("diam/icon").asLoader;
			
			goldDiam.flyDiamond(diamIcon,delegate{
				goldDiam.ShowEffectDiamond(onClose);
			});
			
			// The diamonds are credited at once, while the fly animation is still running.
			PlayerData.me.AddDiamond(diamondCount);
		}
	}
}
