/*
 * Shows the player's tank in use as a turning 3D model in the main screen. It replaces the model
 * when the tank in use changes, with a new-tank effect when the id rises above the last one seen.
 * It plays a golden-rain effect while ItemBuffShouYi is active. A looping shake on the see button
 * marks a new tank until tapped, and its on/off state is saved in GameData.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	public class MainUI_TankInShow : BaseComponent
	{
		/// <summary>
		/// Highest tank id seen here; starts from the unlocked id so the effect fires only for
		/// later ones.
		/// </summary>
		private int unlockTankId;
		
		GLoader icon;
		GGraph show;
		GGraph effect;
		GGraph effectGoldRain;
		public MainUI_TankInShow(GObject obj):base(obj){
			unlockTankId = PlayerData.me.unlockTankId;
			GetChild("btnSee").onClick.Set(onClickMe);
			show = GetChild("show").asGraph;
			effect = GetChild("effect").asGraph;
			effectGoldRain = GetChild("effectGoldRain").asGraph;
			icon = GetChild("icon").asLoader;
			showPlayerTank();
			
			AddEventListener("PLAYER_USING_TANK_UPDATED", showPlayerTank);
			
			AddEventListener("GOLD_RAIN", delegate(object o){
				showEffectGoldRain();
			});
			
			if(ItemBuffShouYi.inst.actived){
				showEffectGoldRain();
			}
			// Restores the shake saved by a previous session.
			shakeBanshou(GameData.GetBool("shakeBanshou",false));
		}
		
		/// <summary>
		/// When shake is true the transition replays itself from its completion callback, looping
		/// until it is stopped.
		/// </summary>
		void shakeBanshou(bool shake,bool save = false){
			Transition animShake = comp.GetTransition("shakeBanshou");
			if(shake){
				animShake.Play(delegate() {
					shakeBanshou(true);
				});
			} else {
				animShake.Stop();
			}
			if(save){
				GameData.SetBool("shakeBanshou",shake);
			}
		}
		
		void onClickMe(){
			shakeBanshou(false,true);
			new TanksWin(null);
		}
		
		void showPlayerTank(object data=null)
		{
			int usingTankId = PlayerData.me.usingTankId;
			DOTank tank = DataConfig.GetTank(usingTankId);
			icon.visible=false;
			if(tank==null){
				show.SetNativeObject(null);
				return;
			}
			// The prefab arrives through a callback, so the model and any new-tank effect appear
			// only after it loads.
			GameCtrl.inst.GetTankPrefab(tank.id,delegate(GameObject prefab) {
				
				GameObject tankObj = UnityEngine.GameObject.Instantiate(prefab);
				tankObj.transform.localPosition = new Vector3(0,40,1000);
				tankObj.transform.localEulerAngles = new Vector3(-10,0,0);
				tankObj.transform.localScale = UnityEngine.Vector3.one * 220;
				tankObj.AddComponent<TurnAround>();
				
				show.displayObject.Dispose();
				show.SetNativeObject(new GoWrapper(tankObj));
				
				if(tank.id > unlockTankId){
					unlockTankId = tank.id;
					showEffectNewTank();
				}
			});
		}
		
		void showEffectNewTank(){
			
			GameObject effectObj = UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_showNewTank"));
			effectObj.transform.localPosition = new Vector3(0,0,1000);
			effectObj.transform.localScale = UnityEngine.Vector3.one * 100;
			
			effect.displayObject.Dispose();
			effect.SetNativeObject(new GoWrapper(effectObj));
			
			shakeBanshou(true,true);
		}
		
		
		void showEffectGoldRain(){
			GObject plane = GetChild("plane");
			GGraph rain = GetChild("effectGoldRain").asGraph;
			rain.xy = plane.xy;
			rain.size = plane.size;
			rain.SetPivot(0.5f,0.5f);
			GameObject effectObj = UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_goldenRain"));
			effectObj.transform.localPosition = new Vector3(0,40,500);
			effectObj.transform.localScale = UnityEngine.Vector3.one * 120;
			
			rain.displayObject.Dispose();
			rain.SetNativeObject(new GoWrapper(effectObj));
			rain.visible=true;
			GameCtrl.PlayMusic("");
			// Checks once a second and removes the rain once the buff is no longer active.
			doLoop(1f,checkRainDone);
		}
		
		
		void checkRainDone(object o=null){
			if(!ItemBuffShouYi.inst.actived){
				effectGoldRain.displayObject.Dispose();
				effectGoldRain.visible=false;
			}
		}
	}
}
