/*
 * One sub-chapter marker that plays one transition at a time, tracked in currAnim. It plays stop
 * for to-do, a shan transition while in progress and a solid one when done, using red for the last
 * marker and green otherwise. Each setter stops the current transition before starting the next.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
    public class BattleUI_ChapterState : BaseComponent
    {
        private bool isLast;
        private Transition shanRed;
        private Transition shanGreen;
        private Transition stop;
        private Transition red;
        private Transition green;
        private Transition currAnim;
        public bool isDone { get; private set; }

        public BattleUI_ChapterState(GObject obj, bool isLast) : base(obj)
        {
            this.isLast = isLast;
            shanRed = comp.GetTransition("shanRed");
            shanGreen = comp.GetTransition("shanGreen");
            stop = comp.GetTransition("stop");
            red = comp.GetTransition("red");
            green = comp.GetTransition("green");
            currAnim = stop;
            stop.Play();
            isDone = false;
        }

        public void SetToDo()
        {
            currAnim?.Stop();
            currAnim = stop;
            currAnim.Play();
            isDone = false;
        }

        public void SetDoing()
        {
            currAnim?.Stop();
            currAnim = isLast ? shanRed : shanGreen;
            currAnim.Play();
            isDone = false;
        }

        public void SetDone()
        {
            currAnim?.Stop();
            currAnim = isLast ? red : green;
            currAnim.Play();
            isDone = true;
        }

        public void LastChapterAnim(GObject obj, Callback callback)
        {
            float duration = 0.5f;
            // Converts this marker's position into the space of obj's parent so obj can tween onto
            // it. After 0.5 s, obj is hidden, the callback runs and the marker enters the
            // in-progress state.
            Vector2 pos = obj.parent.GlobalToLocal(comp.parent.LocalToGlobal(comp.position));
            Vector2 size = comp.size;
            obj.TweenMove(pos, duration);
            obj.TweenResize(size, duration).OnComplete(delegate()
            {
                obj.visible = false;
                callback?.Invoke();
                this.SetDoing();
            });
        }
    }
}
