/*
 * Offers an upgrade from one tank to another, paid in diamonds or unlocked through a video ad. The
 * caller receives the resulting tank id through the optional callback. It gets tankId1 when the
 * window is closed, and tankId2 after buying or watching the ad.
 */
namespace HitBall
{
	using FairyGUI;

	/// <summary>
	/// 坦克升级界面脚本
	/// </summary>
	public class TankUpFreeWin : BaseWindow
	{
		private AD_VideoButtion ad;
		private Controller ctrlAd;
		private int tankId1;
		private int tankId2;
		private uint priceDiamond;
		private Callback<int> callback;
		private GButton btnOK;

		public TankUpFreeWin(int tankId1, int tankId2, uint priceDiamond, Callback<int> callback = null)
		{
			// The fields are set before createUI because onUIComlete reads them.
			this.tankId1 = tankId1;
			this.tankId2 = tankId2;
			this.priceDiamond = priceDiamond;
			this.callback = callback;
			createUI("HitBall", "TankUpFreeWinUI", onUIComlete, true, true, true);
		}

		/// <summary>
		/// 组件加载完毕
		/// </summary>
		public void onUIComlete()
        {
			GameCtrl.PlayShortSound("Sound_inform");
			GetChild("win/btnClose").onClick.Set(onClose);

            var tank1 = DataConfig.GetTank(tankId1);
            var tank2 = DataConfig.GetTank(tankId2);
            // If either tank has no configuration, the window closes without wiring any button or
            // calling the callback.
            if (tank1 == null || tank2 == null)
            {
                Close();
				return;
            }

            GetChild("tank1").asLoader.url = HitBallUI.UI_ItemUrl(tank1.icon);
            GetChild("tank2").asLoader.url = HitBallUI.UI_ItemUrl(tank2.icon);
            // The level labels show the tank ids.
            GetChild("level1").text = "Lv." + tank1.id;
            GetChild("level2").text = "Lv." + tank2.id;

            btnOK = GetChild("btnOK").asButton;
			btnOK.title = LargeNum.ToShortString(priceDiamond);
			btnOK.onClick.Set(onClickBuy);

            ctrlAd = view.GetController("ad");
			ctrlAd.selectedIndex = 0;
			ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"), "level_up_mfzs", onAdPlayed, onAdReady)).asComponent<AD_VideoButtion>();

			checkEnabled();
			AddEventListener("PLAYER_INFO_UPDATED", checkEnabled);
		}

		private void checkEnabled(object _data = null)
		{
			// The button is disabled while diamonds are LitterThan the price.
			GetChild("btnOK").enabled = !PlayerData.me.diamond.LitterThan(priceDiamond);
		}

		private void onClose()
        {
            Close();
            callback?.Invoke(tankId1);
        }

		/// <summary>
		/// Deducts priceDiamond before handing tankId2 to the caller.
		/// </summary>
		private void onClickBuy()
		{
			Close();
			PlayerData.me.DelDiamond(priceDiamond);
			callback?.Invoke(tankId2);
		}

		private void onAdReady(bool isReady)
		{
			if (!isReady) return;
			ctrlAd.selectedIndex = 1;
		}
		private void onAdPlayed()
		{
			Close();
			callback?.Invoke(tankId2);
		}
	}
}
