/*
 * Test panel for choosing a chapter id and saving it to GameTest together with an on/off flag.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class TestSelectChapter : BaseComponent
    {
        private GButton chk;
        private GTextInput input;
        /// <summary>
        /// The last accepted id from the input, or 0 after invalid text.
        /// </summary>
        private int inputId = 0;

        public TestSelectChapter(GObject obj) : base(obj)
        {
            GetChild("btnOK").onClick.Set(onClickOK);
            GetChild("btnLeft").onClick.Set(onClickLeft);
            GetChild("btnRight").onClick.Set(onClickRight);
            GetChild("content").text = string.Format("有效ID范围：[1,{0}]", DataConfig.CHAPTER_COUNT);

            chk = GetChild("chk").asButton;
            input = GetChild("input").asTextInput;

            chk.selected = GameTest.isSelectedChapter;
            inputId = GameTest.selectedChapterId;
            input.text = inputId.ToString();
            input.onChanged.Set(onInputChanged);
        }

        private void onClickOK()
        {
            GameTest.SaveSelectedChapter(chk.selected, inputId);
            new TipFloatWin("已保存设置", -1);
        }

        private void onInputChanged()
        {
            // TryParse writes inputId even when it fails. Text that is not a number, or an id that
            // IsValidChapterId rejects, shows a tip and sets inputId to 0 while leaving the typed
            // text in place.
            if (int.TryParse(input.text, out inputId))
            {
                if (GameTest.IsValidChapterId(inputId))
                {
                    return;
                }
            }
            new TipFloatWin("请输入有效的关卡ID");
            inputId = 0;
        }

        private void onClickLeft()
        {
            // Steps down by one only when the new id is valid, and keeps the text and inputId in
            // step.
            int id = inputId - 1;
            if (GameTest.IsValidChapterId(id))
            {
                input.text = id.ToString();
                inputId = id;
            }
        }

        private void onClickRight()
        {
            int id = inputId + 1;
            if (GameTest.IsValidChapterId(id))
            {
                input.text = id.ToString();
                inputId = id;
            }
        }
    }
}
