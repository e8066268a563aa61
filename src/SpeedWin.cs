/*
 * Offers a timed boost that is bought with diamonds or granted after a video ad, and shows its
 * description, multiplier and progress. refresh runs once on load, every second after that, and on
 * each player info update. It keeps the bar current and enables buying only when both the level
 * check and the diamond check pass.
 */
namespace HitBall
{
	using FairyGUI;

	/// <summary>
	/// 加速界面脚本
	/// </summary>
	public class SpeedWin : BaseWindow
	{
		private AD_VideoButtion ad;
		private ItemBuffZengYi buff = ItemBuffZengYi.inst;
		Controller ctrlAd;
		private GButton btnBuy;
		private GProgressBar progress;

		public SpeedWin()
		{
			createUI("HitBall", "SpeedWinUI", onUIComlete, true, true, true);
		}

		/// <summary>
		/// 组件加载完毕
		/// </summary>
		public void onUIComlete()
		{
			GetChild("win/btnClose").onClick.Set(Close);
			GetChild("desc").text = buff.desc;
			GetChild("times").text = "x" + buff.rateZengYi;
			progress = GetChild("value").asProgress;

			btnBuy = GetChild("btnBuy").asButton;
			btnBuy.title = buff.priceDiamond.ToString();
			btnBuy.onClick.Set(onClickBuy);

            ctrlAd = view.GetController("ad");
			ctrlAd.selectedIndex = 0;
			ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"), "fast_mfzs", onAdPlayed, onAdReady)).asComponent<AD_VideoButtion>();

			AddEventListener("PLAYER_INFO_UPDATED", refresh);
			doLoopBegin(1.0f, refresh);
			refresh();
        }

		private void refresh(object data = null)
        {
			// With max fixed at 1, the value from GetProgress is shown as a fraction of the full
			// bar.
			progress.max = 1;
			progress.value = buff.GetProgress();

			bool levelOk = PlayerData.me.level >= buff.needLevel;
			bool priceOk = !PlayerData.me.diamond.LitterThan(buff.priceDiamond);
			btnBuy.enabled = levelOk && priceOk;
		}

		public void onClickBuy()
        {
			ItemBuffZengYi.inst.actived = true;
			PlayerData.me.DelDiamond(buff.priceDiamond);
			new TipFloatWin(GameStrings.BuySuccess);
			Close();
        }

		private void onAdReady(bool isReady)
		{
			if (!isReady) return;
			ctrlAd.selectedIndex = 1;
		}
		/// <summary>
		/// The ad path activates the boost without deducting diamonds.
		/// </summary>
		private void onAdPlayed()
		{
			ItemBuffZengYi.inst.actived = true;
			new TipFloatWin(GameStrings.BuySuccess);
			Close();
		}
	}
}
