/*
 * Provides the two views cloned from one template per plane: MainUI_PlanesPlane keeps only the
 * child named plane, and MainUI_PlanesTank removes that child and keeps everything else. The tank
 * view shows the player's tank or its box for one plane id, hands drag events to its owner's
 * callbacks, and plays the income, merge, move, unbox and gift effects. Each particle effect
 * replaces the previous one in the shared effect graph.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	public class MainUI_PlanesPlane : BaseComponent
	{
		public MainUI_PlanesPlane(GObject obj):base(obj)
		{
			foreach(GObject o in comp.GetChildren()){
				if(o.name!="plane"){
					comp.RemoveChild(o,true);
				}
			}
		}
	}
	
	/// <summary>
	/// One tank slot bound to a fixed plane id; playerTank is reloaded from PlayerData on each
	/// ShowPlayerTank call.
	/// </summary>
	public class MainUI_PlanesTank : BaseComponent
	{
		public GLabel tank{get;private set;}
		private GTextField num;
		private GLabel box;
		private GObject shadow;
		public GObject planeBorder{get;private set;}
		private GLabel tankExt;
		private GLabel tankLevel;
		private Controller tankState;
		private Transition animIncome;
		private Transition animMerge;
		GGraph effect;
		
		/// <summary>
		/// The tank label's position as laid out, where ResetPosition and DoMove put the tank back
		/// to rest.
		/// </summary>
		private Vector2 tankXY;

		public int planeId;
		public PlayerTank playerTank;
		
		private Callback<MainUI_PlanesTank> onDragBegin;
		private Callback<MainUI_PlanesTank> onDragDone;
		
		public MainUI_PlanesTank(GObject obj, int planeId,Callback<MainUI_PlanesTank> onDragBegin,Callback<MainUI_PlanesTank> onDragDone):base(obj)
		{
			foreach(GObject o in comp.GetChildren()){
				if(o.name=="plane"){
					comp.RemoveChild(o,true);
					break;
				}
			}
			
			this.planeId = planeId;
			
			this.onDragBegin = onDragBegin;
			this.onDragDone = onDragDone;
			
			num = GetChild("num").asTextField;
			
			
			shadow = GetChild("shadow");
			shadow.visible=false;
			
			planeBorder = GetChild("planeBorder");
			planeBorder.visible=false;
	
			tankExt = GetChild("tankExt").asLabel;
			tankExt.visible=false;
			tank = GetChild("tank").asLabel;
			tankLevel = GetChild("tankLevel").asLabel;
			tankState = tank.GetController("state");
			tankXY = tank.xy;
			
			tank.draggable = true;
			tank.onDragStart.Set(onTankDragStart);
			// Drag events go through the private handlers, which ignore empty slots before calling
			// the owner's callbacks.
			tank.onDragEnd.Set(onTankDragEnd);
			
			box = GetChild("box").asLabel;
			box.visible=false;
			// A box can also be opened by tapping it before its countdown ends.
			box.onClick.Set(Unbox);
			
			box.fairyBatching = false;
			tank.fairyBatching = false;
			
			animIncome = comp.GetTransition("income");
			animMerge = comp.GetTransition("merge");
			
			effect = GetChild("effect").asGraph;
			
			ShowPlayerTank();
		}

		//更新坦克
		public void ShowPlayerTank()
		{
			// Slots whose plane id exceeds the owned plane count are hidden entirely.
			if(planeId > PlayerData.me.planeCount){
				SetVisible(false);
				return;
			}
			SetVisible(true);
			
			// Puts the tank back home, since a merge or move may have left the label where the
			// other slot sits.
			tank.xy = tankXY;
			playerTank = PlayerData.me.GetTankByPlaneId(planeId);
			
			if(playerTank!=null){
				shadow.visible=true;
				
				// Boxed tanks keep their icon loaded but hidden, and cannot be dragged until
				// unboxed.
				bool show = playerTank.state==TankState.Normal;
				tank.icon=HitBallUI.UI_ItemUrl(playerTank.tank.icon);
				tank.visible = show;
				tankLevel.title = playerTank.tank.id+"";
				tankLevel.visible = show;
				tankExt.icon=tank.icon;
				
				tank.draggable=show;
				
				if(!show){
					showBox();
				}
			} else {
				// tank.icon is cleared so ResetPosition later hides the shadow and level for an
				// empty slot.
				shadow.visible=false;
				tank.icon=null;
				tankLevel.title = "";
				tankLevel.visible=false;
			}
		}
		
		public void ResetPosition(bool anim=false)
		{
			if(anim){
				tank.TweenMove(tankXY,0.2f).SetEase(EaseType.Linear).OnComplete(delegate(){
					// The shadow and level label reappear only when the slot holds a tank icon.
					shadow.visible = tank.icon!=null;
					tankLevel.visible=shadow.visible;
				});
			} else {
				tank.xy=tankXY;
				shadow.visible = tank.icon!=null;
				tankLevel.visible=shadow.visible;
			}
		}
		
		public void DoIncome(ulong gold)
		{
			// LargeNum.ToShortString shortens the amount for display before the income transition
			// plays.
			num.text="+"+LargeNum.ToShortString(gold);
			animIncome.Play();
		}
		
		/// <summary>
		/// isNew marks the merge target, which plays the merge transition and effect and then runs
		/// callback; the source slot just hides its tank and level.
		/// </summary>
		public void DoMerge(bool isNew,Callback callback = null)
		{
			if(isNew){
				GameCtrl.PlayShortSound("Sound_tankAtBirth");
				animMerge.Play(delegate(){
					tankExt.visible = false;
					if(callback!=null){
						callback();
					}
				});


				GameObject effectObj = UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_tankAtBirth"));
				effectObj.transform.localPosition = new Vector3(0,0,1000);
				effectObj.transform.localScale = UnityEngine.Vector3.one * 80;
				
				effect.SetPivot(0.5f,0.5f);
				// The graph's current display object is disposed before the new effect is wrapped,
				// so each call replaces the previous effect.
				effect.displayObject.Dispose();
				effect.SetNativeObject(new GoWrapper(effectObj));
			} else {
				tank.visible = false;
				tankLevel.title="";
				tankLevel.visible=false;
			}
		}
		
		public void DoMove(MainUI_PlanesTank tank2, Callback callback = null,float duration = 0.2f)
		{
			// The other slot's home point is turned into this slot's local coordinates so the tank
			// tweens onto it.
			Vector2 pos = comp.GlobalToLocal(tank2.comp.LocalToGlobal(tank2.tankXY));
			tank.TweenMove(pos,duration).SetEase(EaseType.Linear).OnComplete(() => {
					GameCtrl.PlayShortSound("Sound_changePlane");
					if(callback!=null){
						callback();
					}
				});
		}
		
		private void onTankDragStart()
		{
			if(playerTank==null){
				return;
			}
			if(playerTank.state==TankState.Normal){
				shadow.visible=false;
				tankLevel.visible=false;
				
				tankState.selectedIndex=1;
				if(onDragBegin!=null){
					onDragBegin(this);
				}
			} else {
				// Dragging a boxed tank opens the box instead of moving it.
				Unbox();
			}
		}
		
		private void onTankDragEnd()
		{
			if(playerTank==null){
				return;
			}
			// Returns the label to state 0 after the drag; the owner callback decides the
			// position, with a tween home as the fallback.
			tankState.selectedIndex=0;
			if(onDragDone!=null){
				onDragDone(this);
			} else {
				ResetPosition(true);
			}
		}

		private void showBox(){
			box.visible = false;
			if(playerTank==null){
				return;
			}
			if(playerTank.state==TankState.Normal){
				return;
			}
			
			// GoldBoxed uses tank_box_01; every other non-normal state uses tank_box_02.
			box.icon = HitBallUI.UI_ItemUrl(playerTank.state==TankState.GoldBoxed ? "tank_box_01": "tank_box_02");
			
			box.visible = true;
			tank.visible = false;

			if(playerTank.state==TankState.Boxed){//礼物盒，有 出现效果
				// The drop-in effect plays only while the countdown is still full, a box that has
				// not started counting.
				if(playerTank.unlockSeconds==DataConfig.TANK_UNBOX_SECONDS){
					doGiftEffect();
				}
			}
		}
		
		private void doGiftEffect()
		{
			float oY = box.y;
			// Starts the box at the top of the screen, GRoot's origin converted to the box
			// parent's coordinates, and tweens it down to its laid-out y.
			Vector2 posHide = box.parent.GlobalToLocal(GRoot.inst.LocalToGlobal(Vector2.zero));
			box.y=posHide.y;
			
			box.TweenMoveY(oY,0.4f);
			box.InvalidateBatchingState();

			// The smoke starts as the 0.4-second drop ends.
			doOnce(0.4f, delegate(object o) {
			
				GameObject effectObj = UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_boxSmoke"));
				effectObj.transform.localPosition = new Vector3(0,0,1000);
				effectObj.transform.localScale = UnityEngine.Vector3.one * 120;
				
				effect.SetPivot(0.5f,0.8f);
				effect.displayObject.Dispose();
				effect.SetNativeObject(new GoWrapper(effectObj));
				
			});
		}
		
		public void Unbox()
		{
			if(playerTank==null){
				return;
			}
			if(playerTank.state==TankState.Normal){
				return;
			}
			
			// PlayerData is updated first; the view then fills from playerTank.tank, as
			// ShowPlayerTank does.
			PlayerData.me.UnboxTank(planeId);
			
			box.visible = false;
			tank.icon=HitBallUI.UI_ItemUrl(playerTank.tank.icon);
			tank.visible=true;
			tankLevel.title = playerTank.tank.id+"";
			tankLevel.visible = true;
			tankExt.icon=tank.icon;
			tank.draggable=true;
			
			// The tank pops in from zero scale over 0.3 seconds.
			tank.scale = Vector2.zero;
			tank.TweenScale(Vector2.one,0.3f);
			GameCtrl.PlayShortSound("Sound_diamondUp");
			
			GameObject effectObj = UnityEngine.GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_tankAtBirth"));
			effectObj.transform.localPosition = new Vector3(0,0,1000);
			effectObj.transform.localScale = UnityEngine.Vector3.one * 80;
			
			effect.SetPivot(0.5f,0.5f);
			effect.displayObject.Dispose();
			effect.SetNativeObject(new GoWrapper(effectObj));
		}
	}
}
