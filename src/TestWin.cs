/*
 * Top-level test window hosting the gold/diamond panel and the chapter-selection panel.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class TestWin : BaseWindow
    {
        public TestWin()
        {
            createUI_Top("HitBall", "TestWinUI", onUIComlete);
        }

        public void onUIComlete()
        {
            GetChild("win/btnClose").onClick.Set(Close);

            AddComp(new TestAddGoldDiam(GetChild("addGoldDiam")));
            AddComp(new TestSelectChapter(GetChild("selectChapter")));
        }
    }
}
