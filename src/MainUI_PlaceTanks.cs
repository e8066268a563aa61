/*
 * Manages the grid of tank slots that sit on top of the plane slots, one per possible plane and
 * keyed by plane id. It turns drag-and-drop into game actions: dropping a tank on the sell target
 * sells it, dropping it on an empty slot moves it, dropping it on the same tank merges them, and
 * dropping it on another tank swaps them. A one-second loop counts down boxed tanks and now and
 * then adds a random boxed tank. The active guide step in MainUI_Guide.guideNow limits which drops
 * are allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	public class MainUI_PlaceTanks : BaseComponent
	{
		private MainUI_TankSell sell;
		private Dictionary<int,MainUI_PlanesTank> tanks = new Dictionary<int,MainUI_PlanesTank>();
		public MainUI_PlaceTanks(GObject obj,MainUI_TankSell sell):base(obj)
		{
			this.sell = sell;
			string url = GetChild("n0/n0").asCom.resourceURL;
			// The template's URL is read before this call, which removes every child, the template
			// included.
			comp.RemoveChildren(0,comp.numChildren-1,true);
			
			for(int i=1;i<=DataConfig.PLANE_COUNT_MAX;i++){
				GObject itemObj = UIPackage.CreateObjectFromURL(url);
				comp.AddChild(itemObj);
				// Each slot gets its plane id and these two callbacks, which the slot calls when a
				// drag starts and ends.
				tanks.Add(i,new MainUI_PlanesTank(itemObj,i,onTankDragStart,onTankDragEnd));
			}
			
			AddEventListener("TANK_OUTPUT", doEventIncome);
			AddEventListener("PLANER_TANK_UPDATED", doEventTankUpdated);
			
			AddEventListener("PLAYER_PlANE_COUNT_UPDATED", adjustTankPlace);
			
			adjustTankPlace();
			// The first refresh runs after layout so each slot shows its tank in its final
			// position.
			doEventTankUpdated();
		
			doLoop(1f,procSecond);
		}

		private void doEventTankUpdated(object _data=null)
		{
			foreach(MainUI_PlanesTank tank in tanks.Values){
				tank.ShowPlayerTank();
			}
		}
		
		/// <summary>
		/// Income is routed to the slot whose key matches the event's planeId; unknown ids are
		/// ignored.
		/// </summary>
		private void doEventIncome(object _data)
		{
			PlayerTankOutput toData = (PlayerTankOutput) _data;
			MainUI_PlanesTank tank;
			if(tanks.TryGetValue(toData.planeId,out tank)){
				tank.DoIncome(toData.outputGold);
			}
		}
		
		private void onTankDragEnd(MainUI_PlanesTank tank)
		{
			// Clears the same-tank highlights set by onTankDragStart.
			foreach(MainUI_PlanesTank t in tanks.Values){
				t.planeBorder.visible=false;
			}
			
			bool isGuideNewTank = MainUI_Guide.guideNow == (int)GuideId.GUIDE03_NEW_TANK;
			bool isGuideSell = MainUI_Guide.guideNow == (int)GuideId.GUIDE04_SELL;
			// During the new-tank guide only merging works; during the sell guide only selling
			// works; moving to an empty slot or swapping needs no guide active.
			bool canSell = !isGuideNewTank;
			bool canMerge = !isGuideSell;
			bool canChange = !isGuideNewTank && !isGuideSell;
			
			
			// Centres are compared in global coordinates because the dragged tank and the sell
			// target have different parents.
			Vector2 tankCenter = tank.tank.parent.LocalToGlobal(tank.tank.xy)+tank.tank.size/2;
			Vector2 sellCenter = sell.comp.parent.LocalToGlobal(sell.comp.xy)+sell.comp.size/2;
			float dis = Vector2.Distance(tankCenter,sellCenter);
			// A drop sells when the centres are closer than 1.1 times half the sell target's
			// height; a height of 100 gives a 55-pixel radius.
			if(canSell && dis < sell.comp.height/2 *1.1f){
				Debug.Log("出售");
				// This reports the sell guide step done on any drop near the sell target, before
				// the sale or its confirmation.
				EventManager.GetInstance.DispatchEvent("GUIDE_DONE",(int)GuideId.GUIDE04_SELL);
				PlayerTank pTank = PlayerData.me.GetTankByPlaneId(tank.planeId);
				if(PlayerData.me.CanSellTank(pTank.tankId)){
					ulong value = PlayerData.me.SellTank(tank.planeId,true);
					sell.PlayAnim(value,null);
				} else {
					new SellTankWin(tank.planeId,delegate(bool isSell) {
						if(isSell){
							ulong value = PlayerData.me.SellTank(tank.planeId,true);
							sell.PlayAnim(value,null);
						}else{
							//还原
							setTankToFront(tank);
							tank.ResetPosition(true);
						}
					});
				}
				return;
			}
			foreach(MainUI_PlanesTank t in tanks.Values){
				if(t.obj.visible && tank!=t){
					Vector2 pCenter = t.tank.parent.LocalToGlobal(t.tank.xy)+t.tank.size/2;
					dis = Vector2.Distance(tankCenter,pCenter);
					// The first other visible slot within half a tank height of the drop is the
					// target; later slots are not checked.
					if(dis < t.tank.height/2){
						Debug.Log("移动");
						Callback movetoT = delegate() {
							PlayerData.me.MoveTank(tank.planeId,t.planeId);
						};
				
						if(t.playerTank==null){
							if(!canChange){
								// Every break leaves the loop and falls through to the reset at
								// the end, so a refused drop sends the tank back home.
								break;
							}
							Debug.Log("移动到空位置");
							tank.DoMove(t,movetoT);
							return;
						}
						//不可移动到 合成 中
						if(t.playerTank.state != TankState.Normal){
							break;
						}
						// Tanks merge only when both have the same id and that id is below
						// TANK_ID_MAX; equal top-level tanks swap places instead.
						if(tank.playerTank.tankId < DataConfig.TANK_ID_MAX && tank.playerTank.tankId==t.playerTank.tankId){//合并
							if(!canMerge){
								break;
							}
							Debug.Log("合并");
							setTankToFront(t);//合并在 上面飞
							// The dragged tank hides at once. The target plays the merge animation
							// and then calls movetoT, which commits the data change through
							// MoveTank.
							tank.DoMerge(false,null);
							t.DoMerge(true,movetoT);//合并
						}else{
							if(!canChange){
								break;
							}
							Debug.Log("交换位置");
							setTankToFront(t);//靠近的在上面先飞
							// Both tanks tween toward each other, and only the target's tween
							// commits the move, so MoveTank runs once.
							tank.DoMove(t,null);
							t.DoMove(tank,movetoT);
							if(tank.playerTank.tankId >= DataConfig.TANK_ID_MAX){
								new TipFloatWin(GameStrings.Get("mergeHighestLevelTank"),-1f);
							}
						}
						return;
					}
				}
			}
			//还原
			setTankToFront(tank);
			tank.ResetPosition(true);
		}
		
		private void onTankDragStart(MainUI_PlanesTank tank)
		{
			// Slots beyond the owned plane count are hidden and cannot start a drag.
			if(!tank.obj.visible){
				return;
			}
			setTankToFront(tank);
			foreach(MainUI_PlanesTank t in tanks.Values){
				// Highlights the plane border of every other visible slot holding the same tank
				// id, the possible merge targets.
				if(t.obj.visible && t.playerTank!=null && t.tank.visible && tank!=t && t.playerTank.tankId==tank.playerTank.tankId){
					t.planeBorder.visible=true;
				}
			}
		}
		
		/// <summary>
		/// Moves every other visible slot in front of this slot's index in the child list, so this
		/// slot is drawn last, on top of the others.
		/// </summary>
		private void setTankToFront(MainUI_PlanesTank tank){
			foreach(MainUI_PlanesTank t in tanks.Values){
				if(t.obj.visible && tank!=t){
					comp.SetChildIndexBefore(t.obj,comp.GetChildIndex(tank.obj));
				}
			}
		}
		
		/// <summary>
		/// Uses the same centred grid layout as MainUI_PlacePlanes, with the same sizes, so each
		/// tank slot lines up over its plane slot.
		/// </summary>
		private void adjustTankPlace(object data = null)
		{
			float compWidth = comp.width/2f;
			float compHeight = comp.height/2f;
			int count = PlayerData.me.planeCount;
			
			int obj_w=170;
			int obj_h=165;
			int gap_w=10;
			int gap_h=0;
			
			int obj_w_gap=obj_w+gap_w;
			int obj_h_gap=obj_h+gap_h;
			
			//矩形   列数    行数
			int X = (int)Mathf.Ceil(Mathf.Sqrt(count)),Y = (int)Mathf.Ceil((float)count/X);
			
			//矩形宽 （列数 * （width+gap_w） - gap_w）
			int tX = obj_w_gap*X - gap_w;
			//矩形高 （行数 * （height+gap_h） - gap_h）
			int tY = obj_h_gap *Y - gap_h;
			
			//begin_XY
			float bX = compWidth-tX/2;
			float bY = compHeight-tY/2;
			
			float bX1 = bX;
			
			
			int notFullRowNum = count%X;
			
			if(notFullRowNum>0){
				//最后一行宽 （列数 * （width+gap_w） - gap_w）
				int tX1 = obj_w_gap*notFullRowNum - gap_w;
				//begin_XY
				bX1 = compWidth-tX1/2;
			} else {
				notFullRowNum = X;
			}
			
			for(int i=0;i<count;i++){
				int col = i%X;
				int row = i/X;
				float bMod;
				if(row+1 >= Y){
					bMod = bX1;
				} else {
					bMod = bX;
				}
				tanks[i+1].obj.SetXY(obj_w_gap*col + bMod,obj_h_gap*row + bY);
			}
		}
		
		private void adjustTankPlaceSimple(object data = null)
		{
			int count = PlayerData.me.planeCount;
			for(int i=1;i<=count;i++){
				tanks[i].obj.SetXY(180*((i-1)%4),165*((i-1)/4));
			}
		}
		
		/// <summary>
		/// Runs once a second on the loop started in the constructor.
		/// </summary>
		private void procSecond(object o=null){
			randomTankGift();
			checkUnlockTankBox();
		}

		private void checkUnlockTankBox(){
			foreach(MainUI_PlanesTank tank in tanks.Values){
				if(tank.playerTank!=null && tank.playerTank.state!=TankState.Normal){
					// unlockSeconds counts down by one each second; when it reaches 1 the slot
					// unboxes instead of decrementing to 0.
					if(tank.playerTank.unlockSeconds==1){
						tank.Unbox();
					}else if(tank.playerTank.unlockSeconds > 1){
						tank.playerTank.unlockSeconds--;
					}
				}
			}
		}
		
		/// <summary>
		/// Seconds counted so far toward the next random tank; reset whenever no plane is free.
		/// </summary>
		private int lastRandTankSec;//上次禮包已用時間
		/// <summary>
		/// Target delay drawn from RANDOM_TANK_TIME_MIN to RANDOM_TANK_TIME_MAX; 0 means no delay
		/// has been drawn yet.
		/// </summary>
		private int nextRandTankSec;//下次禮包要用時間
		private void randomTankGift(){//随机坦克 礼包
			if(HitBall.PlayerData.me.HaveEmptyPlane()){
				// A new delay is drawn only after the last one was used up by a spawn.
				if(nextRandTankSec==0){
					nextRandTankSec = UnityEngine.Random.Range(DataConfig.RANDOM_TANK_TIME_MIN,DataConfig.RANDOM_TANK_TIME_MAX);
				}
				lastRandTankSec++;
				if(lastRandTankSec >= nextRandTankSec){
					DORandomTank randTank = DataConfig.GetRandomTank(PlayerData.me.unlockTankId);
					// Random.Range(0,100) on ints yields 0 to 99, so a rate of 30 picks level 1
					// for 31 of the 100 outcomes.
					int tankId = UnityEngine.Random.Range(0,100) <= randTank.randomTank_rate_1 ? randTank.randomTank_level_1 : randTank.randomTank_level_2;
					// A non-positive id spawns nothing and leaves the counters alone, so the roll
					// repeats every second until it succeeds.
					if(tankId > 0){
						HitBall.PlayerData.me.AddTank(tankId,TankState.Boxed,false);
						lastRandTankSec = 0;
						nextRandTankSec = 0;
					}
				}
			}else {
				// With no free plane the elapsed count restarts, but the drawn delay is kept.
				lastRandTankSec = 0;
			}
		}
		
		public MainUI_PlanesTank GetTankForGuideMerge(){
			// The merge guide always points at slot 1.
			return tanks[1];
		}
		
		/// <summary>
		/// Returns the visible, unboxed tank with the lowest tank id, keeping the earlier one on
		/// ties, or null if there is none.
		/// </summary>
		public MainUI_PlanesTank GetTankForGuideSell(){
			MainUI_PlanesTank retTank=null;
			int minTankId=0;
			foreach(MainUI_PlanesTank tank in tanks.Values){
				if(tank.obj.visible){
					if(tank.playerTank!=null){
						if(tank.playerTank.state==TankState.Normal){
							if(retTank==null){
								retTank = tank;
								minTankId = tank.playerTank.tankId;
							}else if(tank.playerTank.tankId < minTankId){
								retTank = tank;
								minTankId = tank.playerTank.tankId;
							}
						}
					}
				}
			}
			return retTank;
		}
	}
}
