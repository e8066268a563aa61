/*
 * Hosts the tank and ammo tabs and slides the window in from above when it is shown. It opens on
 * the ammo tab when an ammo info is passed, and otherwise on the tab saved under TanksWin_opt.
 */
using System.Collections.Generic;
using FairyGUI;
namespace HitBall
{
	/// <summary>
	/// 坦克和炮弹界面脚本
	/// </summary>
	public class TanksWin: BaseWindow
	{
		private Controller opt;
		private PlayerPaoDan.Info info;
		public TanksWin(PlayerPaoDan.Info info = null)
		{
			this.info = info;
			createUI("HitBall", "TanksWinUI", onUIComlete, true, true, true);
		}
		/// <summary>
		/// 组件加载完毕
		/// </summary>
		public void onUIComlete()
		{
			GetChild(mainView, "btnBack").onClick.Set(Close);

			AddComp(new TanksWin_Tank(GetChild("tank")));
			AddComp(new TanksWin_PaoDan(GetChild("paodan"), info));

			opt = comp.GetController("opt");
			// The change handler is attached before the initial index is assigned, so a tab change
			// caused by that assignment is saved too.
			opt.onChanged.Set(() => { GameData.SetInt("TanksWin_opt", opt.selectedIndex); });
			opt.selectedIndex = info != null ? 1 : GameData.GetInt("TanksWin_opt", 0);
		}

		List<float> animPosY = new List<float>();
		List<float> animTimes = new List<float>();
		/// <summary>
		/// Builds the keyframes from the resting y. The view moves to rest in 0.2 s, rises by 10%
		/// of its height in 0.07 s, drops to 5% above rest in 0.05 s, then returns in 0.1 s. The
		/// view first jumps to -height so the first tween drops it in.
		/// </summary>
		public override void OnShown()
        {
			animPosY.Add(view.y);
			animTimes.Add(0.2f);

			animPosY.Add(view.y - view.height * 0.1f);
			animTimes.Add(0.07f);

			animPosY.Add(view.y - view.height * 0.05f);
			animTimes.Add(0.05f);

			animPosY.Add(view.y);
			animTimes.Add(0.1f);

			view.y = -view.height;
			doShowAinim(0);
		}

		/// <summary>
		/// Each tween starts the next one in its completion callback; an index past the list ends
		/// the chain.
		/// </summary>
		void doShowAinim(int index)
		{
			if (index >= 0 && index < animPosY.Count)
			{
				view.TweenMoveY(animPosY[index], animTimes[index])
				   .SetEase(EaseType.Linear)
				   .OnComplete(() =>
				   {
					   doShowAinim(index + 1);
				   });
			}
		}
	}
}
