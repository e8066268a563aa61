/*
 * Builds the shop window from a tank tab and an item tab. It remembers the selected tab between
 * openings by saving the opt controller's index under ShopWin_opt whenever it changes, and
 * defaults to the first tab.
 */
namespace HitBall
{
	using FairyGUI;

	/// <summary>
	/// 商店界面脚本
	/// </summary>
	public class ShopWin : BaseWindow
	{
		private Controller opt;

		public ShopWin()
		{
			createUI("HitBall", "ShopWinUI", onUIComlete, true, false, true);
		}
		/// <summary>
		/// 组件加载完毕
		/// </summary>
		public void onUIComlete()
		{
			GetChild(mainView, "btnBack").onClick.Set(Close);

			AddComp(new ShopTanks(GetChild("tanks")));
			AddComp(new ShopItems(GetChild("items")));

			opt = comp.GetController("opt");
			opt.selectedIndex = GameData.GetInt("ShopWin_opt", 0);
			opt.onChanged.Set(() => { GameData.SetInt("ShopWin_opt", opt.selectedIndex); });
		}
	}
}
