// Stand-in for the FairyGUI UI library: tweens (GTweener, EaseType) in scaled time and Timers in unscaled time.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public enum EaseType
    {
        Linear,
        QuadOut
    }

    public delegate void GTweenCallback();
    public delegate void GTweenCallback1(GTweener tweener);

    // Moves a value from its start to its end over the duration, then calls OnComplete once.
    public class GTweener
    {
        static readonly List<GTweener> active = new List<GTweener>();

        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        EaseType ease = EaseType.QuadOut;
        GTweenCallback onComplete;
        GTweenCallback1 onComplete1;
        bool killed;

        internal GTweener(object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            active.Add(this);
            Stage.Hook();
        }

        public object target { get; private set; }

        public GTweener SetEase(EaseType value) { ease = value; return this; }
        public GTweener OnComplete(GTweenCallback callback) { onComplete = callback; return this; }
        public GTweener OnComplete(GTweenCallback1 callback) { onComplete1 = callback; return this; }

        // Stops it; with complete, the end value is set and OnComplete runs.
        public void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            killed = true;
            active.Remove(this);
            if (complete)
            {
                apply(1);
                Completed();
            }
        }

        void Completed()
        {
            onComplete?.Invoke();
            onComplete1?.Invoke(this);
        }

        internal static void Update(float dt)
        {
            foreach (GTweener t in active.ToArray())
            {
                if (t.killed)
                {
                    continue;
                }
                t.elapsed += dt;
                float p = t.elapsed >= t.duration - 1e-4f ? 1 : t.elapsed / t.duration;
                t.apply(t.ease == EaseType.Linear ? p : p * (2 - p));
                if (p >= 1)
                {
                    t.killed = true;
                    active.Remove(t);
                    Stage.Safely(t.Completed);
                }
            }
        }

        internal static void KillAll(object target)
        {
            foreach (GTweener t in active.ToArray())
            {
                if (target == null || t.target == target)
                {
                    t.Kill();
                }
            }
        }
    }

    public delegate void TimerCallback(object param);

    // Callbacks run after their interval of unscaled time (so a paused game still runs them), repeat
    // times (0 = forever). One callback is one timer: adding it again resets it.
    public class Timers
    {
        class Item
        {
            public TimerCallback callback;
            public object param;
            public float interval, elapsed;
            public int repeat;
            public bool removed;
        }

        static Timers _inst;
        readonly Dictionary<TimerCallback, Item> items = new Dictionary<TimerCallback, Item>();
        readonly List<Item> order = new List<Item>();

        public static Timers inst { get { return _inst ?? (_inst = new Timers()); } }

        Timers()
        {
            Stage.Hook();
        }

        public void Add(float interval, int repeat, TimerCallback callback, object callbackParam = null)
        {
            Item it;
            if (!items.TryGetValue(callback, out it))
            {
                it = new Item { callback = callback };
                items[callback] = it;
                order.Add(it);
            }
            it.interval = interval;
            it.repeat = repeat;
            it.param = callbackParam;
            it.elapsed = 0;
        }

        // Runs once in the next frame.
        public void CallLater(TimerCallback callback, object callbackParam = null)
        {
            Add(0, 1, callback, callbackParam);
        }

        public void Remove(TimerCallback callback)
        {
            Item it;
            if (items.TryGetValue(callback, out it))
            {
                it.removed = true;
                items.Remove(callback);
                order.Remove(it);
            }
        }

        internal void Clear()
        {
            foreach (Item it in order)
            {
                it.removed = true;
            }
            items.Clear();
            order.Clear();
        }

        // Timers added during the loop wait for the next frame; a long frame fires a timer as often as its
        // interval fits; one removed during the loop does not run.
        internal void Update(float dt)
        {
            foreach (Item it in order.ToArray())
            {
                if (it.removed)
                {
                    continue;
                }
                it.elapsed += dt;
                while (!it.removed && it.elapsed >= it.interval - 1e-4f)
                {
                    it.elapsed = it.interval > 0 ? it.elapsed - it.interval : 0;
                    if (it.repeat > 0 && --it.repeat == 0)
                    {
                        Remove(it.callback);
                    }
                    Stage.Safely(() => it.callback(it.param));
                    if (it.interval <= 0)
                    {
                        break;
                    }
                }
            }
        }
    }
}
