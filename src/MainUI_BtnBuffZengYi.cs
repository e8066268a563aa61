/*
 * A button titled with the ZengYi buff rate that opens SpeedWin when tapped. refresh polls
 * buff.GetProgress on a repeating interval of 1 into a bar with a maximum of 1, and hides the bar
 * while the value is zero or below.
 */
using FairyGUI;

namespace HitBall
{
	public class MainUI_BtnBuffZengYi : BaseComponent
	{
        GButton btn;
        GProgressBar progress;
        ItemBuffZengYi buff = ItemBuffZengYi.inst;

        public MainUI_BtnBuffZengYi(GObject obj) : base(obj)
        {
            GetChild("title").text = "x" + buff.rateZengYi;
            progress = GetChild("progress").asProgress;
            progress.max = 1;

            btn = comp.asButton;
            btn.onClick.Set(() =>
            {
                new SpeedWin();
            });

            doLoopBegin(1, refresh);
        }

        void refresh(object _data = null)
        {
            progress.value = buff.GetProgress();
            progress.visible = progress.value > 0;
        }
    }
}
