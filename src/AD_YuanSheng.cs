/*
 * Shows a native ad inside one of two child panels, "ad0" or "ad1", chosen by the overseas build
 * flag; the other panel is hidden. Opening passes ADManager the size and root-relative position of
 * the chosen panel's "area" child, plus the root size.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class AD_YuanSheng : BaseComponent
    {
        private GComponent ad;
        private string adName = "";

        public AD_YuanSheng(GObject obj, string adName, bool showAdImmediate=true) : base(obj)
        {
            if (string.IsNullOrEmpty(adName))
            {
                adName = "";
            }
            this.adName = adName;
            GComponent ad0 = GetChild("ad0").asCom;
            GComponent ad1 = GetChild("ad1").asCom;
            ad0.visible = !GameCtrl.isOverSeaVersion;
            ad1.visible = GameCtrl.isOverSeaVersion;
            ad = GameCtrl.isOverSeaVersion ? ad1 : ad0;
            if (showAdImmediate)
            {
                this.ShowAD();
            }
        }

        public void ShowAD()
        {
            if (GameCtrl.isAdEnabled && !GameCtrl.isShowingLayerUpperWindow)
            {
                GObject area = ad.GetChild("area");
                // area.xy is in its parent's coordinates, so it is taken through global space into
                // GRoot coordinates.
                Vector2 pos = GRoot.inst.GlobalToLocal(area.parent.LocalToGlobal(area.xy));
                ADManager.Instance.NativeADAdapter(adName, (int)area.width, (int)area.height, (int)pos.x, (int)pos.y, (int)GRoot.inst.width, (int)GRoot.inst.height);
            }
        }

        public void CloseAD()
        {
            ADManager.Instance.CloseAd(adName);
        }
    }
}
