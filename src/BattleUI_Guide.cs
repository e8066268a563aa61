/*
 * Runs battle tutorials. It resets guideNow, checks 0.01 s later for the next pending guide, and
 * opens GuideUI5 for the battle guide. A GUIDE_DONE event carrying an int id marks that guide
 * done; either GUIDE_DONE or GUIDE_NEXT triggers a re-check.
 */
using SuperFramework;
using UnityEngine;

namespace HitBall
{
    public class BattleUI_Guide : BaseComponent
    {
        public static int guideNow = 0;
        private BattleUI battleUI;

        public BattleUI_Guide(BattleUI battleUI)
        {
            this.battleUI = battleUI;
            AddEventListener("GUIDE_DONE", onGuideDone);
            AddEventListener("GUIDE_NEXT", CheckGuide);
            guideNow = 0;
            doOnce(0.01f, CheckGuide);
        }

        public void onGuideDone(object o = null)
        {
            guideNow = 0;
            if (o != null)
            {
                int id = (int) o;
                PlayerGuide.inst.SetGuideDone(id);
            }

            CheckGuide();
        }

        public void CheckGuide(object o = null)
        {
            guideNow = PlayerGuide.inst.GetNextGuideBattle();
            switch (guideNow)
            {
                case PlayerGuide.BATTLE_GUIDE:
                    new GuideUI5(battleUI);
                    break;
                default:
                    // Any other id is treated as no guide.
                    guideNow = 0;
                    break;
            }
        }
    }
}
