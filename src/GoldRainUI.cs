/*
 * Overlays a gold rain particle effect whose pivot sits at the centre of the tank show's plane
 * child. It removes itself once ItemBuffShouYi is no longer active. The layout loads
 * asynchronously, and the effect and the repeating check both start in onUIComlete.
 */
using FairyGUI;
using UnityEngine;
using static HitBall.GameCtrl;

namespace HitBall
{
	public class GoldRainUI : BaseSprite
	{
        MainUI_TankInShow tankShow;

        public GoldRainUI(MainUI_TankInShow tankShow)
        {
            this.tankShow = tankShow;
            createUIAsync("HitBall", "GoldRainWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GObject plane = GetChild(tankShow.comp, "plane");
            // The plane's centre is converted from its parent's space to global coordinates, then
            // into the effect graph's parent space. Dividing by the view size turns it into a 0..1
            // pivot; for example, (300, 600) in a 600x1200 view gives a pivot of (0.5, 0.5).
            Vector2 pos = plane.parent.LocalToGlobal(plane.xy + plane.size / 2);
            GGraph graph = GetChild("effect").asGraph;
            pos = graph.parent.GlobalToLocal(pos);
            graph.SetPivot(pos.x / view.width, pos.y / view.height);
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("hitball/effects/Effect_goldenRain"));
            go.transform.localPosition = new Vector3(0, 0, 500);
			go.transform.localScale = Vector3.one * 120;
            graph.displayObject.Dispose();
            graph.SetNativeObject(new GoWrapper(go));

            // checkRainDone repeats on an interval of 1 and disposes the whole sprite as soon as
            // the buff reads inactive.
            doLoop(1, checkRainDone);
        }

        void checkRainDone(object o = null) {
            if (!ItemBuffShouYi.inst.actived) {
                Dispose();
            }
        }
    }
}
