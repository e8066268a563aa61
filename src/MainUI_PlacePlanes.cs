/*
 * Draws the empty plane slots behind the tanks. It clones the template at n0/n0 once for each
 * possible plane, then shows and centres as many slots as the player owns. It lays them out again
 * whenever the plane-count event fires. Slots are keyed 1 to PLANE_COUNT_MAX, matching the tank
 * grid's keys.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	public class MainUI_PlacePlanes : BaseComponent
	{
		private Dictionary<int,MainUI_PlanesPlane> planes = new Dictionary<int, MainUI_PlanesPlane>();
		public MainUI_PlacePlanes(GObject obj):base(obj)
		{
			string url = GetChild("n0/n0").asCom.resourceURL;
			// The template's URL is read first because this call removes every child, the template
			// included.
			comp.RemoveChildren(0,comp.numChildren-1,true);
			for(int i=1;i<=DataConfig.PLANE_COUNT_MAX;i++){
				GObject itemObj = UIPackage.CreateObjectFromURL(url);
				// Slots start hidden; adjustTankPlace shows the first planeCount of them.
				itemObj.visible=false;
				comp.AddChild(itemObj);
				planes.Add(i,new MainUI_PlanesPlane(itemObj));
			}
			
			AddEventListener("PLAYER_PlANE_COUNT_UPDATED", adjustTankPlace);
			adjustTankPlace();
		}
		
		private void adjustTankPlace(object data = null)
		{
			// These hold half the container's width and height, its centre, despite the names.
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
			// tX/2 and tY/2 use integer division, so an odd width shifts the block by half a
			// pixel.
			float bY = compHeight-tY/2;
			
			float bX1 = bX;
			
			
			// With 5 planes: X=3 columns, Y=2 rows, tX=180*3-10=530; the last row holds 5%3=2
			// slots, so tX1=350 and that row is centred on its own. With 4 planes 4%2=0, so every
			// row is full and bX1 stays equal to bX.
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
				// Only the last row uses the shorter row's start x.
				if(row+1 >= Y){
					bMod = bX1;
				} else {
					bMod = bX;
				}
				planes[i+1].obj.SetXY(obj_w_gap*col + bMod,obj_h_gap*row + bY);
				planes[i+1].obj.visible=true;
			}
		}
		
		private void adjustTankPlaceSimple(object data = null)
		{
			int count = PlayerData.me.planeCount;
			for(int i=1;i<=count;i++){
				planes[i].obj.SetXY(180*((i-1)%4),165*((i-1)/4));
			}
		}
	}
}
