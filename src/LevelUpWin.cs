/*
 * Announces a level-up and lists the rewards from the DataConfig record for the player's current
 * level. It adds one list row each for the plane, coin and diamond rewards that are above zero,
 * and the row's type controller tells them apart as pages 0, 1 and 2. If no record exists for the
 * level, the window closes right after opening.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
	public class LevelUpWin : BaseWindow
	{
        public LevelUpWin()
        {
            createUI("HitBall", "LevelUpWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GameCtrl.PlayShortSound("Sound_inform");
            GetChild("btnOK").onClick.Set(Close);

            DOPlayerLevel doLevel = DataConfig.GetLevel(PlayerData.me.level);
            if (doLevel == null)
            {
                Close();
                return;
            }

            GList list = GetChild("list").asList;
            // Rows go back to the pool first, so the list holds only this level's rewards.
            list.RemoveChildrenToPool();
            if (doLevel.reward_plane > 0)
            {
                GComponent com = list.AddItemFromPool().asCom;
                com.GetChild("plane").asLabel.title = string.Format(GameStrings.Get("fmtLevelUpAddPlane"), doLevel.reward_plane);
                com.GetController("type").selectedIndex = 0;
            }
            if (doLevel.reward_coin > 0)
            {
                GComponent com = list.AddItemFromPool().asCom;
                // Coins use LargeNum's short text, while diamonds are shown as a plain number.
                com.GetChild("gold").asLabel.title = LargeNum.ToShortString(doLevel.reward_coin);
                com.GetController("type").selectedIndex = 1;
            }
            if (doLevel.reward_diamond > 0)
            {
                GComponent com = list.AddItemFromPool().asCom;
                com.GetChild("diamond").asLabel.title = doLevel.reward_diamond + "";
                com.GetController("type").selectedIndex = 2;
            }
        }
    }
}
