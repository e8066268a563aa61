/*
 * Shows the remaining ammo from BattleCtrl as "xN", refreshed on load, revive and each shot. The
 * color controller switches to index 1 when three or fewer remain: 4 shows index 0, 3 shows index
 * 1.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class BattleUI_AmmoCount : BaseComponent
    {
        private int skillEnergy;
        private GLabel ammoCount;
        private GObject dark;
        private GImage energy;
        private GGraph effect;

        public BattleUI_AmmoCount(GObject obj) : base(obj)
        {
            ammoCount = obj.asLabel;

            AddEventListener("CHAPTER_LOADED", refresh);
            AddEventListener("FU_HUO", refresh);
            AddEventListener("SHOOTED", refresh);
            refresh();
        }

        private void refresh(object data = null)
        {
            ammoCount.title = "x" + BattleCtrl.inst.ammoCount;
            Controller c = ammoCount.GetController("color");
            c.selectedIndex = BattleCtrl.inst.ammoCount > 3 ? 0 : 1;
        }
    }
}
