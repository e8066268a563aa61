/*
 * Tank tab, built like the ammo tab: a padded virtual list of tank icons for config ids 1 to
 * TANK_COUNT. Items are scaled by distance from the center, and the item after the first visible
 * one is shown as selected. Tanks more than two ids past the highest unlocked id are drawn hidden
 * and get their own state, as do the next two ids.
 */
namespace HitBall
{
	using FairyGUI;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Tank页
	/// </summary>
	public class TanksWin_Tank : BaseComponent
	{
		private AD_VideoButtion ad;
		private GObject name;
		private GList list;
		private Controller state;
		private GProgressBar power;
		private int currentTankID;
		private List<DOTank> tanks = new List<DOTank>();


		/// <summary>
		/// Candidates are the next two ids after unlockTankId that exist and are not the ad-granted
		/// tank, and one is picked at random. For example, unlockTankId 5 with tank 6 ad-granted
		/// leaves only 7. With no candidates, the unlocked id itself is used.
		/// </summary>
		int getDefaultTankId()
		{
			List<int> list = new List<int>();
			for (int i = 1; i <= 2; i++)
			{
				var id = PlayerData.me.unlockTankId + i;
				if (id != PlayerData.me.usingTankId_AD && id <= DataConfig.TANK_COUNT && id > 0)
				{
					list.Add(id);
				}
			}
			if(list.Count < 1)
            {
				return PlayerData.me.unlockTankId;
			}
			return list[Random.Range(0, list.Count)];
		}
		int getUsingTankId()
		{
			// Whichever of the ad-granted and normal ids is larger counts as in use.
			return Mathf.Max(PlayerData.me.usingTankId_AD, PlayerData.me.usingTankId);
		}

		/// <summary>
		/// 坦克TAB脚本
		/// </summary>
		public TanksWin_Tank(GObject obj) : base(obj)
		{
			GetChild("btnLeft").onClick.Set(onClickLeft);
			GetChild("btnRight").onClick.Set(onClickRight);
			GetChild("btnUse").onClick.Set(onClickUse);

			ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"), "skin", onAdPlayed)).asComponent<AD_VideoButtion>();

			name = GetChild("name");
			state = comp.GetController("state");
			power = GetChild("power").asProgress;
			list = GetChild("list").asList;
			name.text = "";
			power.value = 0;

			for (int i = 1; i <= DataConfig.TANK_COUNT; i++)
			{
				// tanks[i] holds the config for id i + 1, the indexing that renderTank and
				// showTank rely on.
				tanks.Add(DataConfig.GetTank(i));
			}

			list.SetVirtual();
			list.itemRenderer = renderTank;

			// One empty slot at each end lets the first and last tank reach the selected position.
			list.numItems = tanks.Count + 2;
			int pos = getDefaultTankId() - 1;
			if (pos >= 0 && pos < DataConfig.TANK_COUNT)
			{
				list.ScrollToView(pos);
			}
			list.scrollPane.onScroll.Add(() =>
			{
				doEffect();
			});
			doEffect();
		}
		void onClickRight()
		{
			int index = list.GetFirstChildInView();
			if (index + 1 < list.numItems)
			{
				list.ScrollToView(index + 1, true);
			}
		}

		void onClickLeft()
		{
			int index = list.GetFirstChildInView();
			if (index > 0)
			{
				list.ScrollToView(index - 1, true);
			}
		}
		void onClickUse()
		{
			// Equipping a tank normally drops any ad-granted tank first.
			PlayerData.me.ClearUsingTankId_AD();
			if (currentTankID > 0 && currentTankID <= DataConfig.TANK_COUNT)
			{
				PlayerData.me.usingTankId = currentTankID;
			}
			showTank();
		}
		private void onAdPlayed()
		{
            if (currentTankID > 0 && currentTankID <= DataConfig.TANK_COUNT)
			{
				PlayerData.me.usingTankId_AD = currentTankID;
            }
			showTank();
		}
		private void showTank()
		{
			int pos = list.GetFirstChildInView();
			if (pos >= 0 && pos < DataConfig.TANK_COUNT)
			{
				var info = tanks[pos];
				currentTankID = info.id;
				name.text = info.name;
				power.value = DataConfig.GetTankPower(info.id);

				state.selectedIndex = 0;
				var using_id = getUsingTankId();
				if (info.id == using_id)
                {
					state.selectedIndex = 1;
				}
				else
                {

					// With unlockTankId 5, ids 5 and lower get state 0, ids 6 and 7 get state 3,
					// and id 8 and up get state 2. The tank in use overrides all of these with
					// state 1.
					if (info.id > PlayerData.me.unlockTankId + 2)
					{
						state.selectedIndex = 2;
					}
					else if (info.id <= PlayerData.me.unlockTankId)
                    {
						state.selectedIndex = 0;
					}
                    else
                    {
						state.selectedIndex = 3;
                    }
				}
            }
		}

		private void renderTank(int index, GObject item)
		{
			string url = null;
			if (index > 0 && index <= DataConfig.TANK_COUNT)
			{
				var dot = tanks[index - 1];
				url = dot == null ? null : HitBallUI.UI_ItemUrl(dot.icon);
				// Uses the same unlockTankId + 2 cutoff as the state 2 check in showTank.
				item.asCom.GetController("tankHide").selectedIndex = dot.id > PlayerData.me.unlockTankId + 2 ? 1 : 0;
			}
			GetChild(item, "tank").asLoader.icon = url;
		}

		private void doEffect()
		{
			// Same center-distance scaling as the ammo tab: the centered item is drawn at 2x,
			// falling to 1x at one item width away.
			float vx = list.scrollPane.posX + list.viewWidth / 2.0f;
			for (int i = 0, n = list.numChildren; i < n; i++)
			{
				GObject gs = list.GetChildAt(i);
				float x = Mathf.Abs(vx - gs.x - gs.width / 2.0f);
				if (x > gs.width)
				{
					gs.SetScale(1.0f, 1.0f);
				}
				else
				{
					var scale = 1.0f + (1.0f - x / gs.width);
					gs.SetScale(scale, scale);
				}
			}

			showTank();
		}
	}
}
