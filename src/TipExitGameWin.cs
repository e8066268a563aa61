/*
 * Three small windows. The first is an exit confirmation kept as a single instance and carrying an
 * AD_Plaque component. The second is a floating text tip that fades out after a delay. The third
 * is a modal tip whose OK button closes it and then runs an optional callback.
 */
using FairyGUI;

namespace HitBall
{
    public class TipExitGameWin : BaseWindow
    {
        /// <summary>
        /// Non-null while the exit window is open, so Show returns early then; doClose clears it.
        /// </summary>
        public static TipExitGameWin inst { get; private set; }

        private AD_Plaque adPlaque;

        public static void Show()
        {
            if (inst != null)
            {
                return;
            }
            inst = new TipExitGameWin();
        }

        public TipExitGameWin()
        {
            createUI_Top("HitBall", "TipExitGameWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GameCtrl.PlayShortSound("Sound_inform");
            GetChild("btnOK").onClick.Set(onClickOK);
            GetChild("btnCancel").onClick.Set(doClose);

            adPlaque = AddComp(new AD_Plaque("exit_game", true)).asComponent<AD_Plaque>();
        }

        private void closeAD(object o = null)
        {
            // The field is nulled after closing, so a second call does nothing.
            adPlaque?.CloseAD();
            adPlaque = null;
        }

        private void doClose()
        {
            closeAD();

            inst = null;
            Close();
        }

        private void onClickOK()
        {
            closeAD();
            AndroidManager.ApplicationExit();
        }


    }

    /// <summary>
    /// 轻量级的，在屏幕中间浮动显示文字
    /// </summary>
    public class TipFloatWin : BaseWindow
    {
        const float STAY_SECONDS = 1;

        private float staySeconds;
        private string content;
        private Callback callback;

        public TipFloatWin(string content, float staySeconds = -1)
        {
            // -1 selects the 1-second default; any other value is used as given.
            this.staySeconds = staySeconds == -1 ? STAY_SECONDS : staySeconds;
            this.content = content;
            createUI_Top("HitBall", "TipFloatWinUI", onUIComlete, false, false, false);
        }

        public void onUIComlete()
        {
            GetChild("tip").asLabel.title = content;
            // After the stay time the 'hide' transition plays, and the window closes when the
            // transition ends.
            doOnce(staySeconds, (o) =>
            {
                comp.GetTransition("hide").Play(Close);
            });
        }
    }

    /// <summary>
    /// 提示窗口
    /// </summary>
    public class TipWin : BaseWindow
    {
        private string title;
        private string content;
        private Callback callback;

        public TipWin(string content, string title = null, Callback callback = null)
        {
            this.title = title;
            this.content = content;
            this.callback = callback;
            createUI("HitBall", "TipWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GetChild("title").asRichTextField.text = title;
            GetChild("content").asRichTextField.text = content;
            GetChild("btnOK").asButton.onClick.Set(onClickOK);
        }

        private void onClickOK()
        {
            // Closes first, then runs the optional callback.
            Close();
            callback?.Invoke();
        }
    }
}
