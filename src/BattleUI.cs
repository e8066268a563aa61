/*
 * Battle HUD kept as a single static instance; constructing one disposes any previous instance
 * first, then builds the UI asynchronously. Once built, it creates the chapter info, skill button,
 * ammo counter, guide and banner ad, wires pause and shoot input, and loads chapter 0. It reacts
 * to chapter events by opening the revive window on failure, the success window when the chapter
 * is finished, and a victory effect on victory. Disposing closes the banner before base cleanup.
 */
using FairyGUI;
using SuperFramework;
using SuperFramework.FairyGUI3;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace HitBall
{
    public class BattleUI : BaseSprite
    {
        private AD_Banner adBanner;

        public BattleUI_ChapterInfo chapterInfo { get; private set; }

        public BattleUI_AmmoCount ammoCount { get; private set; }

        public static BattleUI inst { get; private set; }

        public BattleUI() : base()
        {
            // Closing before assigning inst disposes any old HUD, which closes its banner ad.
            BattleUI.Close();
            inst = this;
            this.createUIAsync("HitBall", "BattleUI", onUIComlete);
        }

        public static void Close()
        {
            if (inst != null)
            {
                inst.Dispose();
                inst = null;
            }
        }

        public void onUIComlete()
        {
            chapterInfo = AddComp(new BattleUI_ChapterInfo(GetChild("chapterInfo"))).asComponent<BattleUI_ChapterInfo>();
            AddComp(new BattleUI_BtnSkill(GetChild("btnSkill")));
            ammoCount = AddComp(new BattleUI_AmmoCount(GetChild("paodan"))).asComponent<BattleUI_AmmoCount>();
            GetChild("btnPause").onClick.Set(onClickPause);
            GetChild("shoot").onTouchBegin.Set(onShoot);
            // The child components registered their CHAPTER_LOADED listeners above, before
            // LoadChapter(0), so a load event raised during that call reaches them.
            AddEventListener("CHAPTER_VICTORY", onChapterVictory);
            AddEventListener("CHAPTER_FAIL", onChapterFail);
            AddEventListener("CHAPTER_FINISHED", onChapterFinished);
            BattleCtrl.inst.LoadChapter(0);
            AddComp(new BattleUI_Guide(this)).asComponent<BattleUI_Guide>();
            adBanner = AddComp(new AD_Banner("banner")
            ).asComponent<AD_Banner>();

            if (GameCtrl.isFpsToolEnabled)
            {
                FpsTool.Start();
                AddEventListener(FpsTool.EVENT_NAME, getFps);
            }
        }

        private void closeAD(object o = null)
        {
            adBanner?.CloseAD();
            adBanner = null;
        }

        private void getFps(object o)
        {
            // The FPS event payload must be a boxed int; any other type throws on this cast.
            int fps = (int) o;
            this.GetChild("fps").asTextField.text = "fps:" + fps;
        }

        private void onChapterFail(object o = null)
        {
            new BattleResultFuhuoWin();
        }

        private void onChapterFinished(object o = null)
        {
            new BattleResultSuccWin();
        }

        private void onChapterVictory(object o = null)
        {
            GameCtrl.PlayShortSound("Sound_victory");
            GameObject effectObj = GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects_battle/Effect_Victory"),
                null);
            effectObj.transform.localPosition = new Vector3(0, 0, 800);
            effectObj.transform.localEulerAngles = new Vector3(0, 0, 0);
            effectObj.transform.localScale = Vector3.one * 90;
            effectObj.AddComponent<BattleDisappear>().SetChangeScale(false);
            GGraph graph = this.GetChild("effect").asGraph;
            // The placeholder's display object is disposed and replaced by a GoWrapper around the
            // effect, the same swap the skill button uses.
            graph.displayObject.Dispose();
            graph.SetNativeObject(new GoWrapper(effectObj));
        }

        private void onShoot()
        {
            // Every touch marks the battle guide done before firing at the touch position, given
            // in stage coordinates.
            DispatchEvent("GUIDE_DONE", PlayerGuide.BATTLE_GUIDE);
            Vector2 globalPos = Stage.inst.touchPosition;
            BattleCtrl.inst.Shoot(globalPos);
        }

        private void onClickPause()
        {
            new PauseWin(delegate()
            {
                BattleCtrl.inst.checkPerffectWhileExit();
                this.Dispose();
                SceneManager.LoadScene("Hitball_Main");
            });
        }

        public override void Dispose()
        {
            closeAD();
            base.Dispose();
        }
    }
}
