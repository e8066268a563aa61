/*
 * Builds tutorial overlays, each made of an owner sprite and a tip sprite on the Guide layer. The
 * owner places its 'op' graph over a target taken from MainUI or BattleUI. To do so it converts
 * the target's position to global coordinates through the target's parent, then back into its own
 * local space. It then creates its tip, which reads the owner's op to align an invisible copy and
 * an animated hand, so op must be placed first. Both sprites load asynchronously. On a GUIDE_DONE
 * event the owner disposes the tip and then itself.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    /// <summary>
    /// 打开战场
    /// </summary>
    public class GuideUI1 : BaseSprite
    {
        private GuideUI1Tip tip;
        private MainUI mainUI;

        /// <summary>
        /// Read by GuideUI1Tip to match its own op's size and position.
        /// </summary>
        public GGraph op { get; private set; }

        public GuideUI1(MainUI mainUI)
        {
            this.mainUI = mainUI;
            createUIAsync("HitBall", "GuideUI1", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            var target = mainUI.btnStart;
            op = GetChild("op").asGraph;
            op.size = target.size;
            // The target's xy is local to its parent, so it goes through parent.LocalToGlobal
            // before GlobalToLocal brings it into this sprite's space.
            op.xy = comp.GlobalToLocal(target.parent.LocalToGlobal(target.xy));

            // Created only after op is placed, because the tip copies op's size and position.
            tip = new GuideUI1Tip(this);

            AddEventListener("GUIDE_DONE", hide);
        }

        /// <summary>
        /// Disposes the tip first, when one exists, then this overlay.
        /// </summary>
        private void hide(object o)
        {
            if (tip != null)
            {
                tip.Dispose();
            }

            Dispose();
        }
    }
    public class GuideUI1Tip : BaseSprite
    {
        private GuideUI1 guideUI;
        private Transition handHit;

        public GuideUI1Tip(GuideUI1 guideUI)
        {
            this.guideUI = guideUI;
            createUIAsync("HitBall", "GuideUI1Tip", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            var op = GetChild("op").asGraph;
            // Kept invisible; only its size and position follow the owner's op.
            op.alpha = 0;
            op.size = guideUI.op.size;
            op.xy = op.parent.GlobalToLocal(guideUI.op.parent.LocalToGlobal(guideUI.op.xy));

            handHit = GetChild("hand").asCom.GetTransition("hit");
            // Replays the hand's 'hit' transition every 1.2 seconds.
            doLoopBegin(1.2f, doHandHit);
        }

        private void doHandHit(object o = null)
        {
            handHit.Play();
        }
    }

    /// <summary>
    /// 指引购买坦克
    /// </summary>
    public class GuideUI2 : BaseSprite
    {
        private GuideUI2Tip tip;
        private MainUI mainUI;

        public GGraph op { get; private set; }

        public GuideUI2(MainUI mainUI)
        {
            this.mainUI = mainUI;
            createUIAsync("HitBall", "GuideUI2", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            // The buy-tank button is found by name inside MainUI's view.
            var target = GetChild(mainUI.view, "buyTank");
            op = GetChild("op").asGraph;
            op.size = target.size;
            op.xy = comp.GlobalToLocal(target.parent.LocalToGlobal(target.xy));

            tip = new GuideUI2Tip(this);

            AddEventListener("GUIDE_DONE", hide);
        }

        private void hide(object o)
        {
            if (tip != null)
            {
                tip.Dispose();
            }

            Dispose();
        }
    }
    public class GuideUI2Tip : BaseSprite
    {
        private GuideUI2 guideUI;
        private Transition handHit;

        public GuideUI2Tip(GuideUI2 guideUI)
        {
            this.guideUI = guideUI;
            createUIAsync("HitBall", "GuideUI2Tip", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            var op = GetChild("op").asGraph;
            op.alpha = 0;
            op.size = guideUI.op.size;
            op.xy = op.parent.GlobalToLocal(guideUI.op.parent.LocalToGlobal(guideUI.op.xy));

            handHit = GetChild("hand").asCom.GetTransition("hit");
            doLoopBegin(1.2f, doHandHit);
        }

        private void doHandHit(object o = null)
        {
            handHit.Play();
        }
    }

    /// <summary>
    /// 指引升级坦克
    /// </summary>
    public class GuideUI3 : BaseSprite
    {
        private GuideUI3Tip tip;
        private MainUI mainUI;

        public GGraph op { get; private set; }

        public GuideUI3(MainUI mainUI)
        {
            this.mainUI = mainUI;
            createUIAsync("HitBall", "GuideUI3", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            // When no tank is available for the merge guide, the overlay disposes itself at once
            // and never creates a tip.
            var t = mainUI.place.tanks.GetTankForGuideMerge();
            if (t == null)
            {
                hide();
                return;
            }
            GComponent target = t.comp;
            op = GetChild("op").asGraph;
            // Only the position is copied; op keeps its own size, and GuideUI3Tip likewise copies
            // only the position.
            op.xy = comp.GlobalToLocal(target.parent.LocalToGlobal(target.xy));

            tip = new GuideUI3Tip(this);

            AddEventListener("GUIDE_DONE", hide);
        }

        private void hide(object o = null)
        {
            if (tip != null)
            {
                tip.Dispose();
            }

            Dispose();
        }
    }
    public class GuideUI3Tip : BaseSprite
    {
        private GuideUI3 guideUI;

        public GuideUI3Tip(GuideUI3 guideUI)
        {
            this.guideUI = guideUI;
            createUIAsync("HitBall", "GuideUI3Tip", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            var op = GetChild("op").asGraph;
            op.alpha = 0;
            op.xy = op.parent.GlobalToLocal(guideUI.op.parent.LocalToGlobal(guideUI.op.xy));
        }
    }

    /// <summary>
    /// 指引拖动坦克
    /// </summary>
    public class GuideUI4 : BaseSprite
    {
        private GuideUI4Tip tip;
        private MainUI mainUI;

        public GGraph op { get; private set; }
        public GGraph opSell { get; private set; }

        public GuideUI4(MainUI mainUI)
        {
            this.mainUI = mainUI;
            createUIAsync("HitBall", "GuideUI4", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            // When no tank is available for the sell guide, the overlay disposes itself at once
            // without a tip.
            var t = mainUI.place.tanks.GetTankForGuideSell();
            if (t == null)
            {
                hide();
                return;
            }
            GComponent target = t.comp;
            op = GetChild("op").asGraph;
            // The size comes from t.obj while the position comes from t.comp.
            op.size = t.obj.size;
            op.xy = comp.GlobalToLocal(target.parent.LocalToGlobal(target.xy));

            // opSell covers the sell target and stays invisible; it marks where the tip's hand
            // moves to.
            var s = mainUI.sell.obj;
            opSell = GetChild("opSell").asGraph;
            opSell.alpha = 0;
            opSell.size = s.size;
            opSell.xy = comp.GlobalToLocal(s.parent.LocalToGlobal(s.xy));

            // Created after both op and opSell are placed, since the tip reads both.
            tip = new GuideUI4Tip(this);

            AddEventListener("GUIDE_DONE", hide);
        }

        private void hide(object o = null)
        {
            if (tip != null)
            {
                tip.Dispose();
            }

            Dispose();
        }
    }
    public class GuideUI4Tip : BaseSprite
    {
        private GuideUI4 guideUI;
        private GObject hand;
        private Vector2 startPos;
        private Vector2 endPos;
        private GTweener tweener;

        public GuideUI4Tip(GuideUI4 guideUI)
        {
            this.guideUI = guideUI;
            createUIAsync("HitBall", "GuideUI4Tip", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            hand = GetChild("hand");

            // Start and end are the centers of op and opSell (xy plus half the size), converted
            // into the hand's parent space.
            endPos = hand.parent.GlobalToLocal(guideUI.opSell.parent.LocalToGlobal(guideUI.opSell.xy + guideUI.opSell.size / 2));
            startPos = hand.parent.GlobalToLocal(guideUI.op.parent.LocalToGlobal(guideUI.op.xy + guideUI.op.size / 2));
            // Every second the hand jumps back to the start and slides to the sell area.
            doLoopBegin(1, move);
        }

        private void move(object o = null)
        {
            hand.xy = startPos;
            // The 0.5-second linear move ends well inside the 1-second loop, so one move finishes
            // before the next begins.
            tweener = hand.TweenMove(endPos, 0.5f).SetEase(EaseType.Linear).OnComplete(() =>
            {
                tweener = null;
            });
        }

        /// <summary>
        /// Kills any move still running before the base disposal.
        /// </summary>
        public override void Dispose()
        {
            tweener?.Kill();
            tweener = null;

            base.Dispose();
        }
    }

    /// <summary>
    /// 指引购弹药
    /// </summary>
    public class GuideUI5 : BaseSprite
    {
        private GuideUI5Tip tip;
        private BattleUI battleUI;

        public GGraph op { get; private set; }

        public GuideUI5(BattleUI battleUI)
        {
            this.battleUI = battleUI;
            createUIAsync("HitBall", "GuideUI5", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            op = GetChild("op").asGraph;

            // Chapter info is hidden while this guide shows; hide makes it visible again.
            BattleUI.inst.chapterInfo.SetVisible(false);
            var target = BattleUI.inst.ammoCount.obj;

            var opAmmo = GetChild("opAmmo").asGraph;
            opAmmo.alpha = 0;
            // Pads the ammo highlight by 5 on every side: xy moves by (-5,-5) and the size grows
            // by (10,10), so a 100x40 target gives a 110x50 box.
            var wh = Vector2.one * 5;
            opAmmo.xy = opAmmo.parent.GlobalToLocal(target.parent.LocalToGlobal(target.xy)) - wh;
            opAmmo.size = target.size + wh * 2;

            tip = new GuideUI5Tip(this);

            AddEventListener("GUIDE_DONE", hide);
        }

        private void hide(object o)
        {
            BattleUI.inst.chapterInfo.SetVisible(true);
            if (tip != null)
            {
                tip.Dispose();
            }

            Dispose();
        }
    }
    public class GuideUI5Tip : BaseSprite
    {
        private GuideUI5 guideUI;
        private Transition handHit;

        public GuideUI5Tip(GuideUI5 guideUI)
        {
            this.guideUI = guideUI;
            createUIAsync("HitBall", "GuideUI5Tip", onUIComlete, false, "Guide", true);
        }

        public void onUIComlete()
        {
            var op = GetChild("op").asGraph;
            op.alpha = 0;
            op.size = guideUI.op.size;
            op.xy = op.parent.GlobalToLocal(guideUI.op.parent.LocalToGlobal(guideUI.op.xy));

            handHit = GetChild("hand").asCom.GetTransition("hit");
            doLoopBegin(1.2f, doHandHit);
        }

        private void doHandHit(object o = null)
        {
            handHit.Play();
        }
    }
}
