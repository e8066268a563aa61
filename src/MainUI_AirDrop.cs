/*
 * Drives the air drop drone on the main screen. After a countdown it appears, flies back and forth
 * across its parent several times, and opens AirDropWin when tapped. Static fields keep the
 * appearance count, the countdown and the in-flight flag across rebuilds of this component.
 * getNextAppear hides the drone and starts a countdown from a DataConfig table indexed by
 * appearedCount. CheckForAppear counts one second per tick until doAppear stops the timer and
 * starts the flight, and the end of an untapped flight schedules the next countdown from the
 * appearAgains table.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
	public class MainUI_AirDrop : BaseComponent
	{
        public static bool isAppear = false;
        /// <summary>
        /// This grows only on taps. Once it reaches the length of appearIntervals, getNextAppear
        /// starts no further countdown.
        /// </summary>
        static int appearedCount = 0;
        static float timeNextAppear = 0;
        static float secondsNextAppear = 0;
        static float secondsPassed = 0;

        Vector2 initPos;
        GTweener tweener;

        int tripIndex = 0;
        float tripTimeEach = 5;
        float tripCount = 4;

        public MainUI_AirDrop(GObject obj) : base(obj)
        {
            initPos = obj.xy;
            loadUAV();

            GetChild("btn").onClick.Set(onClick);

            AddEventListener(EventCallBack.PLAYER_LEVEL_UP, onLevelUp);
            // A drone still in flight when the screen is rebuilt reappears straight away; a running
            // countdown goes on from the seconds already passed.
            if (isAppear)
            {
                doAppear();
            }
            else if (secondsNextAppear > 0)
            {
                doDisappear();
                // The loop resumes the countdown without resetting secondsPassed.
                doLoop(1, CheckForAppear);
            }
            else
            {
                getNextAppear();
            }
        }

        void onLevelUp(object o = null)
        {
            // Appearance is triggered only when the level becomes exactly the required level, not
            // on later level-ups.
            if (PlayerData.me.level == DataConfig.AIRDROP_NEED_LEVEL)
            {
                doAppear();
            }
        }

        void onClick()
        {
            new AirDropWin();
            GameTJ.CustomEvent("tap_buff");
            appearedCount++;

            getNextAppear();
        }

        void getNextAppear(bool isAppearAgain = false)
        {
            doDisappear();
            if (PlayerData.me.level < DataConfig.AIRDROP_NEED_LEVEL)
            {
                return;
            }
            if (appearedCount >= DataConfig.appearIntervals.Length)
            {
                return;
            }
            // After a tap the value comes from appearIntervals; after an untapped flight it comes
            // from appearAgains. Both tables are indexed by the same count.
            secondsNextAppear = isAppearAgain ? DataConfig.appearAgains[appearedCount] : DataConfig.appearIntervals[appearedCount];
            secondsPassed = 0;
            doLoop(1, CheckForAppear);
        }

        public void CheckForAppear(object o = null)
        {
            // With secondsNextAppear at 30, ticks 1 to 30 raise secondsPassed to 30, and tick 31
            // makes the drone appear.
            if (secondsPassed >= secondsNextAppear)
            {
                doAppear();
            }
            else
            {
                secondsPassed += 1;
            }
        }

        void doDisappear()
        {
            obj.xy = initPos;
            if (tweener != null) {
                tweener.Kill();
                tweener = null;
            }
            SetVisible(false);
            isAppear = false;
            GameCtrl.StopMusic("Sound_wurenji");
        }

        void doAppear()
        {
            // Stopping the loop and zeroing the countdown means a rebuild during the flight does
            // not resume an old countdown.
            clearTimer(CheckForAppear);
            secondsNextAppear = 0;
            obj.xy = initPos;
            SetVisible(true);
            isAppear = true;
            tripIndex = 0;
            fly();
            GameCtrl.PlayMusic("Sound_wurenji");
        }

        void fly()
        {
            if (tripIndex >= tripCount)
            {
                tweener = obj.TweenMoveX(initPos.x, 0.2f).OnComplete(() => { tweener = null; getNextAppear(true); });
                return;
            }
            // Even trips go to the right edge (parent width minus own width) and odd trips go back
            // to 0. With tripCount 4 that makes four 5-second crossings, then a 0.2-second return
            // to initPos.
            float destX = tripIndex % 2 == 0 ? (obj.parent.width - obj.width) : 0;
            tweener = obj.TweenMoveX(destX, tripTimeEach).SetEase(EaseType.Linear).OnComplete(() => { tripIndex++; fly(); });
        }

        void loadUAV()
        {
            GGraph graph = GetChild("UAV").asGraph;
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("hitball/AirDrop"));
            go.transform.localPosition = new Vector3(0, 0, 200);
			go.transform.localScale = Vector3.one * 160;
            go.transform.localRotation = Quaternion.identity;
            graph.displayObject.Dispose();
            graph.SetNativeObject(new GoWrapper(go));
        }

        public override void Dispose()
        {
            base.Dispose();
            // Killing a running tween keeps its completion callback from calling fly or
            // getNextAppear after disposal.
            if (tweener != null) {
                tweener.Kill();
                tweener = null;
            }
        }
    }
}
