/*
 * Ammo tab: a horizontally scrolling virtual list of ammo icons, padded with one empty slot at
 * each end. The item right after the first visible one is treated as selected. Every scroll
 * rescales the items by their distance from the viewport center and calls showPaoDan. showPaoDan
 * records currentId, fills the name, description and unlock text, and sets the state controller.
 * The use, unlock and ad buttons act on currentId and update the using ids in PlayerPaoDan.
 */
namespace HitBall
{
	using System.Collections.Generic;
	using FairyGUI;
	using UnityEngine;

	/// <summary>
	/// 炮弹页
	/// </summary>
	public class TanksWin_PaoDan : BaseComponent
	{
		private AD_VideoButtion ad;
		PlayerPaoDan PaoDan;
		private GObject name;
		private GList list;
		private Controller state;
		private GRichTextField jiesuo;
		private GTextField desc;
		private int currentId;
		/// <summary>
		/// Picks the initial entry: a random locked ammo other than the ad-granted one if any
		/// exist, else the last unlocked one in infos order, else id 1.
		/// </summary>
		private int getDefaultId()
		{
			List<int> lockedIds = new List<int>();
			List<int> unlockedIds = new List<int>();
			foreach (var paodanInfo in PaoDan.infos)
			{
				if (!paodanInfo.isLocked)
				{
					unlockedIds.Add(paodanInfo.id);
				}
				if (paodanInfo.isLocked && PaoDan.usingPaoDanId_AD != paodanInfo.id)
                {
					lockedIds.Add(paodanInfo.id);
                }
            }
			if (lockedIds.Count > 0)
			{
				return lockedIds[Random.Range(0, lockedIds.Count)];
			}
			if (unlockedIds.Count > 0)
			{
				return unlockedIds[unlockedIds.Count - 1];
			}
			return 1;
		}
		int getUsingId()
        {
            // An ad-granted ammo id above 0 takes priority over the normally chosen one; -1 clears
            // it.
            if (PaoDan.usingPaoDanId_AD > 0)
            {
				return PaoDan.usingPaoDanId_AD;
            }
            return PaoDan.usingPaoDanId;
        }

        /// <summary>
        /// 炮弹TAB脚本
        /// </summary>
        public TanksWin_PaoDan(GObject obj, PlayerPaoDan.Info info) : base(obj)
		{
			PaoDan = PlayerPaoDan.inst;

			GetChild("btnLeft").onClick.Set(onClickLeft);
			GetChild("btnRight").onClick.Set(onClickRight);
			GetChild("btnUse").onClick.Set(onClickUse);
			GetChild("btnUnlock").onClick.Set(onClickUnlock);

            ad = AddComp(new AD_VideoButtion(GetChild("btnPlay"), "box_mfzs", onAdPlayed)).asComponent<AD_VideoButtion>();

			name = GetChild("name");
			state = comp.GetController("state");
			list = GetChild("list").asList;
			jiesuo = GetChild("jiesuo").asRichTextField;
			desc = GetChild("desc").asTextField;
			name.text = "";

			list.SetVirtual();
			list.itemRenderer = renderItem;

			// Adds two extra slots. renderItem leaves item 0 and the item past the last ammo
			// empty, so the first and last ammo can both reach the selected position.
			list.numItems = PaoDan.infos.Count + 2;
			// Item id - 1 is scrolled to the front, so the selected position is the next item,
			// which renders infos[id - 1].
			int pos = (info != null ? info.id : getDefaultId()) - 1;
			if (pos >= 0 && pos < DataConfig.AMMO_COUNT)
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
			// Moves one item with animation; the bound keeps the target index below numItems.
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
			PaoDan.usingPaoDanId_AD = -1;
			if (currentId > 0 && currentId <= DataConfig.AMMO_COUNT)
			{
				PaoDan.usingPaoDanId = currentId;
			}
			showPaoDan();
		}
		/// <summary>
		/// Unlocks the current ammo, charges unlock_ammo_diamond and equips it, clearing any
		/// ad-granted choice.
		/// </summary>
		void onClickUnlock()
		{
			var info = PaoDan.GetInfo(currentId);
			PaoDan.DoUnlock(currentId);
			PlayerData.me.DelDiamond(info.paoDan.unlock_ammo_diamond);
			PaoDan.usingPaoDanId_AD = -1;
			PaoDan.usingPaoDanId = currentId;
			showPaoDan();
		}
		/// <summary>
		/// The ad only sets the ad-granted id and keeps the normal usingPaoDanId.
		/// </summary>
		private void onAdPlayed()
		{
			if (currentId > 0 && currentId <= DataConfig.AMMO_COUNT)
			{
				PaoDan.usingPaoDanId_AD = currentId;
			}
			showPaoDan();
		}
		private void showPaoDan()
		{
			// Item pos is the first visible one, and infos[pos] is rendered by item pos + 1, the
			// selected slot.
			int pos = list.GetFirstChildInView();
			if (pos >= 0 && pos < PaoDan.infos.Count)
			{
				var info = PaoDan.infos[pos];
				currentId = info.id;
				name.text = info.paoDan.name;
				desc.text = info.paoDan.desc;
				if (info.paoDan.unlock_ammo_diamond > 0)
				{
					jiesuo.text = string.Format(GameStrings.Get("fmtAmmoUnlockNeedDiammond"), HitBallUI.UI_ItemUrl("diamond"), info.paoDan.unlock_ammo_diamond, info.paoDan.unlock_ammo_chapter, info.paoDan.unlock_ammo_tankLevel);
				}
				else
				{
					jiesuo.text = string.Format(GameStrings.Get("fmtAmmoUnlockNone"));
				}
                // State 1 means in use, 2 locked but unlockable, 3 locked and not unlockable, and
                // 0 unlocked but not in use.
                state.selectedIndex = 0;
                var using_id = getUsingId();
                if (info.id == using_id)
				{
					state.selectedIndex = 1;
				}
				else
				{
					if(info.isLocked)
                    {
						if (PlayerPaoDan.inst.IsCanUnlock(info))
						{
							state.selectedIndex = 2;
						}
						else
                        {
							state.selectedIndex = 3;
						}
					}
                    else
                    {
						state.selectedIndex = 0;
					}
				}
			}
		}

		private void renderItem(int index, GObject item)
		{
			GLoader img = GetChild(item, "paodan").asLoader;
			string url = null;
			if (index > 0 && index <= PaoDan.infos.Count)
			{
				url = HitBallUI.UI_ItemUrl(PaoDan.infos[index - 1].paoDan.icon);
			}
			img.icon = url;
		}

		private void doEffect()
		{
			// vx is the viewport's center in list content coordinates.
			float vx = list.scrollPane.posX + list.viewWidth / 2.0f;
			// Only the realized children of the virtual list are visited.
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
					// Scale grows from 1 to 2 as an item nears the center. An item 100 wide whose
					// center is 50 from vx gets 1 + (1 - 0.5) = 1.5. Items farther away than their
					// own width stay at 1.
					var scale = 1.0f + (1.0f - x / gs.width);
					gs.SetScale(scale, scale);
				}
			}

			showPaoDan();
		}
	}
}
