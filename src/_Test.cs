/*
 * Debug hook that opens a TestWin whenever the given object is clicked, or GRoot when no object is
 * given.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class _Test : BaseComponent
    {
        public bool isShowing { get; private set; }

        public _Test(GObject targetObj = null)
        {
            if (targetObj == null)
            {
                targetObj = GRoot.inst;
            }
            // Set replaces any click handlers already on the target.
            targetObj.onClick.Set(onClick);
        }

        private void onClick()
        {
            new TestWin();
        }
    }
}
