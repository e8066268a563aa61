/*
 * Window that plays a "show" transition and then runs the chapter state's last-chapter animation
 * on its "pic" child, closing itself when that animation reports completion.
 */
using FairyGUI;

namespace HitBall
{
	public class BattleLastChapterWin : BaseWindow
	{
		BattleUI_ChapterState chapterInfo;
		public BattleLastChapterWin(BattleUI_ChapterState chapterInfo)
		{
			this.chapterInfo = chapterInfo;
			createUI("HitBall", "BattleLastChapterWinUI", onUIComlete, false, false, false);
		}

		public void onUIComlete()
		{
			view.GetTransition("show").Play(startAnim);
		}

		void startAnim()
		{
			// If the chapter animation throws, the window is closed here so it does not stay open
			// with no completion callback pending.
			try
			{
				chapterInfo.LastChapterAnim(GetChild("pic"), Close);
			}
			catch(System.Exception)
			{
				UnityEngine.Debug.Log("提前退出场景。");
				Close();
			}
		}
	}
}
