/*
 * Runs the seven-day sign-in dialog: it computes today's reward and shows each day's claimed state
 * and amount. The player can claim the reward directly or, after a video ad, claim the ad amount
 * instead; both paths sign in, add diamonds and close. On load the day cards start at zero scale
 * and pop in one at a time through a timer loop and chained tweens.
 */
using UnityEngine;
using FairyGUI;

namespace HitBall
{
	/// <summary>
	/// 签到对话框脚本
	/// </summary>
	public class SignWin : BaseWindow
	{
		/// <summary>
		/// Set once the dialog's UI has loaded; nothing here resets it.
		/// </summary>
		public static bool showed { get; private set; }
		private AD_VideoButtion ad;
		private Controller ctrlAd;
		private GComponent[] days = new GComponent[7];
		private GButton btnGet;
		private uint reward;
		private uint rewardBuyAd;

		private Vector2[] scales = new Vector2[]
		{
			Vector2.one * 1.2f,
			Vector2.one,
			Vector2.one * 1.1f,
			Vector2.one,
		};
		private float[] durations = new float[]
		{
			0.2f,
			0.07f,
			0.05f,
			0.05f,
		};

		public SignWin()
		{
			createUI("HitBall", "SignWinUI", onUIComlete, true, true, true);
		}

		/// <summary>
		/// 组件加载完毕
		/// </summary>
		public void onUIComlete()
        {
			showed = true;
			// Must run before the button and ad titles are set, since those titles show reward and
			// rewardBuyAd.
			getDiamondsToday();
			GetChild("win/btnClose").onClick.Set(Close);
			GetChild("btnGet").onClick.Set(onClickGet);

			var s = PlayerSignIn.inst;

			btnGet = GetChild("btnGet").asButton;
			btnGet.title = "x" + reward;
			btnGet.onClick.Set(onClickGet);

			view.GetController("signedToday").selectedIndex = s.signedToday ? 1 : 0;

			for (int i = 0; i < 7; i++)
			{
				var day = GetChild("day" + i).asCom;
				day.GetController("day").selectedIndex = i;
				day.GetController("got").selectedIndex = i < s.signedDayCount ? 1 : 0;
				// Highlights the day being claimed. With signedDayCount 3 and not yet signed
				// today, the border is on i = 3, the fourth card. Once signed today, it moves to i
				// = 2, the day just claimed.
				day.GetChild("border").visible = s.signedDayCount == (s.signedToday ? i + 1 : i);
				day.GetChild("amount").text = "x" + DataConfig.GetSignIn(i + 1).reward;
				days[i] = day;
			}
			ShownAnim();

            ctrlAd = view.GetController("ad");
			ctrlAd.selectedIndex = 0;
			ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"), "sign_mfzs", onAdPlayed, onAdReady)).asComponent<AD_VideoButtion>();
			ad.SetTitle("x" + rewardBuyAd);
			ad.SetEnabled(!s.signedToday);
		}

		/// <summary>
		/// Both amounts stay 0 when today is already signed or when no config exists for day
		/// signedDayCount + 1.
		/// </summary>
		private void getDiamondsToday()
		{
			reward = 0;
			rewardBuyAd = 0;
			var s = PlayerSignIn.inst;
			if (!s.signedToday)
            {
				var dot = DataConfig.GetSignIn(s.signedDayCount + 1);
				if (dot != null)
				{
					reward = dot.reward;
					rewardBuyAd = dot.freeMultiple_video;
				}
			}
		}

		private void onClickGet()
		{
			PlayerSignIn.inst.DoSignIn();
			new CongratulationWin(CongratulationItemType.DIAMOND, reward);
			PlayerData.me.AddDiamond(reward);
			Close();
		}

		private void onAdReady(bool isReady)
		{
			if (!isReady) return;
			var s = PlayerSignIn.inst;
			// The ad button is shown only when an ad is ready and today is not yet signed.
			ctrlAd.selectedIndex = s.signedToday ? 0 : 1;
		}
		private void onAdPlayed()
		{
			PlayerSignIn.inst.DoSignIn();
			new CongratulationWin(CongratulationItemType.DIAMOND, rewardBuyAd);
			PlayerData.me.AddDiamond(rewardBuyAd);
			Close();
		}

		private void ShownAnim(object o = null)
        {
            for (int i = 0; i < days.Length; i++)
            {
				days[i].SetPivot(0.5f, 0.5f);
				days[i].scale = Vector2.zero;
            }

			// After 0.1 s, a 0.1 s loop starts one card's animation per tick, so the seven cards
			// start about 0.1 s apart.
			doOnce(0.1f, (x) =>
			{
				doLoop(0.1f, startAinimScale);
			});
		}
		/// <summary>
		/// Index of the next card to animate; the loop timer is cleared once it reaches
		/// days.Length.
		/// </summary>
		int indexShowing = 0;
		void startAinimScale(object o)
		{
            if (indexShowing < days.Length)
            {
				var day = days[indexShowing];
				indexShowing++;
				doShowAinimScale(day, 0);
			}
			else
			{
				clearTimer(startAinimScale);
            }
		}

		/// <summary>
		/// Tweens through the scales one step at a time, each step starting when the previous one
		/// finishes: 1.2 in 0.2 s, 1.0 in 0.07 s, 1.1 in 0.05 s, then 1.0 in 0.05 s. An index past
		/// the end stops the chain.
		/// </summary>
		void doShowAinimScale(GComponent day, int index)
		{
			if (index >= 0 && index < scales.Length)
			{
				day.TweenScale(scales[index], durations[index])
				   .SetEase(EaseType.Linear)
				   .OnComplete(() =>
				   {
					   doShowAinimScale(day, index + 1);
				   });
			}
		}
	}
}
