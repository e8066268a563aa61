/*
 * Shows a list of time items that grant gold, rebuilt from configuration on load and on each
 * tank-update event. Each row's buttons carry the row index in data. The click handlers use that
 * index to find the ItemInfo, run its handler, deduct the price and rebuild the list.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
namespace HitBall
{
	/// <summary>
	/// 道具商店界面脚本
	/// </summary>
	public class ShopTimeItemWin: BaseWindow
	{
		GList list;
		List<ItemInfo> infos = new List<ItemInfo>();
		/// <summary>
		/// Starts true so nothing is buyable before the player's level is read; each refresh reads it again.
		/// </summary>
		bool locked = true;

		public ShopTimeItemWin()
		{
			createUI("HitBall", "ShopTimeItemWinUI", onUIComlete, true, true, true);
		}
		/// <summary>
		/// 组件加载完毕
		/// </summary>
		public void onUIComlete()
		{
			locked = PlayerData.me.level < DataConfig.TIME_ITEM_NEED_LEVEL;

			GetChild("win/btnClose").onClick.Set(Close);

			list = GetChild("list").asList;
			list.SetVirtual();
			// Setting numItems is what makes the virtual list render rows through renderItem, so
			// the renderer is attached first.
			list.itemRenderer = renderItem;
			list.numItems = infos.Count;
			refreshList();
			AddEventListener("PLANER_TANK_UPDATED", (o) => { refreshList(); });
		}
		private void renderItem(int index, GObject item)
		{
			ItemInfo info = infos[index];

			GetChild(item, "icon").asLoader.url = info.urlIcon;
			GetChild(item, "name").text = info.name;

			GButton btnGold = GetChild(item, "btnGold").asButton;
			btnGold.title = info.buyGold.ToString();
			btnGold.onClick.Set(onClickGoldBuy);
			// Both click handlers use the index stored in data to find the row. It stays valid
			// only until the next refreshList rebuilds infos.
			btnGold.data = index;

			GButton btnDiamond = GetChild(item, "btnDiamond").asButton;
			btnDiamond.title = info.buyDiamond.ToString();
			btnDiamond.onClick.Set(onClickDiamondBuy);
			btnDiamond.data = index;

			btnGold.visible = info.buyUseGold;
			btnGold.enabled = !PlayerData.me.gold.LitterThan(info.buyGold);
			btnDiamond.visible = info.buyUseDiamond;
			btnDiamond.enabled = !PlayerData.me.diamond.LitterThan(info.buyDiamond);

			var btnLocked = GetChild(item, "btnLocked");
			btnLocked.enabled = false;
			// The locked placeholder appears only when neither currency button is shown.
			btnLocked.visible = !btnGold.visible && !btnDiamond.visible;
			Debug.Log(btnLocked.visible);
		}

		/// <summary>
		/// When the player meets TIME_ITEM_NEED_LEVEL, clears infos and refills it with ids 1
		/// through TIME_ITEM_COUNT; otherwise infos stays empty. Each row is sold for diamonds
		/// only, and its data holds the gold it grants.
		/// </summary>
		private void refreshList(object data = null)
		{
			infos.Clear();
			locked = PlayerData.me.level < DataConfig.TIME_ITEM_NEED_LEVEL;
			if (PlayerData.me.level >= DataConfig.TIME_ITEM_NEED_LEVEL)
			{
				int timeItemCount = DataConfig.TIME_ITEM_COUNT;
				for (int i = 1; i <= timeItemCount; i++)
				{
					DOItemTime dt = DataConfig.GetTimeItem(i);
					ItemInfo info = new ItemInfo();
					info.handler = buyTimeItem;
					info.id = i;
					info.data = PlayerData.me.CalcTimeItemGold(i);
					// The label is the item name, a line break, then the coin image and the
					// shortened gold amount.
					info.name = string.Format("{0}\n[img]{2}[/img] {1}", dt.name, LargeNum.ToShortString(info.data), HitBallUI.UI_ItemUrl("coin"));
					info.urlIcon = HitBallUI.UI_ItemUrl(dt.icon);
					info.buyGold = 0;
					info.buyDiamond = dt.diamond_price;
					info.buyUseGold = false;
					info.buyUseDiamond = true;
					if (locked)
					{
						info.buyUseDiamond = false;
						info.buyUseGold = false;
					}
					infos.Add(info);
				}
			}
			list.numItems = infos.Count;
		}

		private void onClickGoldBuy(EventContext context)
		{
			Debug.Log("金币购买");
			// sender is the clicked button, whose data was set to the row index in renderItem.
			int index = (int)((context.sender as GObject).data);
			ItemInfo info = infos[index];
			info.handler(info);
			PlayerData.me.DelGold(info.buyGold);
			refreshList(null);
		}
		private void onClickDiamondBuy(EventContext context)
		{
			Debug.Log("钻石购买");
			int index = (int)((context.sender as GObject).data);
			ItemInfo info = infos[index];
			info.handler(info);
			PlayerData.me.DelDiamond(info.buyDiamond);
			refreshList(null);
		}

		private void buyTimeItem(ItemInfo info)
		{
			// Grants info.data gold, the amount CalcTimeItemGold produced for this item id, then
			// shows a congratulation and a success tip.
			new CongratulationWin(CongratulationItemType.GOLD, info.data);
			PlayerData.me.AddGold(info.data);
			new TipFloatWin(GameStrings.BuySuccess);
		}
	}
}
