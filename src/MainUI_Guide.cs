/*
 * Runs the main-screen tutorial. CheckGuide asks PlayerGuide for the next main guide step and
 * opens the matching guide window. A GUIDE_DONE event records a step as finished, and GUIDE_NEXT
 * checks again. The static guideNow holds the step on screen, 0 when none, and MainUI_PlaceTanks
 * reads it to limit what a tank drop may do.
 */
using FairyGUI;

namespace HitBall
{
	public class MainUI_Guide : BaseComponent
	{
		/// <summary>
		/// Shared across instances; 0 means no guide is active, otherwise it holds a GuideId value.
		/// </summary>
		public static int guideNow = 0;
		
		private MainUI mainUI;
		public MainUI_Guide(MainUI mainUI)
		{
			this.mainUI = mainUI;
			
			AddEventListener("GUIDE_DONE",onGuideDone);
			AddEventListener("GUIDE_NEXT",CheckGuide);
			
			guideNow = 0;
			// The first check runs on a 0.01-second timer, after the constructor has returned,
			// rather than inside it.
			doOnce(0.01f,CheckGuide);
		}
		
		public void onGuideDone(object o = null)
		{
			// Cleared first, so drag limits lift even when no next guide opens.
			guideNow = 0;
			if(o!=null){
				int step=(int)o;
				
				PlayerGuide.inst.SetGuideDone(step);
				// After the new-tank and start-battle steps the next guide is not opened here; a later
				// GUIDE_NEXT event opens it.
				if(step==(int)GuideId.GUIDE03_NEW_TANK){
					return;
				}
				if(step==(int)GuideId.GUIDE01_START_BATTLE){
					return;
				}
			}
			CheckGuide();
		}
		
		public void CheckGuide(object o = null)
		{
			guideNow=PlayerGuide.inst.GetNextGuideMain();
			switch(guideNow){
				case (int)GuideId.GUIDE01_START_BATTLE:
					new GuideUI1(mainUI);
					return;
				case (int)GuideId.GUIDE02_BUY_TANK:
					new GuideUI2(mainUI);
					return;
				case (int)GuideId.GUIDE03_NEW_TANK:
					new GuideUI3(mainUI);
					return;
				case (int)GuideId.GUIDE04_SELL:
					new GuideUI4(mainUI);
					return;
				default:
					// Any id without a guide window, including none left, resets guideNow to 0.
					guideNow=0;
					break;
			}
		}
	}
}
